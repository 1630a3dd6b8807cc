/*
 * Builds a scene in code and then drives it frame by frame. Build creates the network manager,
 * level, floor and wall, the menu objects, a network prefab, two player-class prefabs and two
 * spawn points. It wires non-public fields through Set and runs one frame so that everything wakes
 * before any command. Run turns key names into keyboard control paths and feeds them, with a mouse
 * delta, to InputSystem.SetState before each Engine.Frame. Status reports on the locally owned
 * player, the menu and the room-code label.
 */
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using State = PlayerStateValues.PlayerState;

/// <summary>
/// Does the engine's part: builds the scene that the game's scripts expect, as Unity would load it,
/// and runs it frame by frame with keyboard and mouse input.
/// </summary>
public class Scene
{
    /// <summary>
    /// Layer indices. Player turns Ground and Wall into ray masks 1 &lt;&lt; 6 = 64 and 1 &lt;&lt;
    /// 7 = 128, and the body's layer 8 is in neither, so rays cast with those masks skip the body.
    /// </summary>
    public const int Ground = 6, Wall = 7, Body = 8;
    public InGameManager manager;
    public GameObject menu, menuCamera;
    public TMP_Text label;
    public KeybindUI keybind;
    public int frame;
    ulong clients;

    public static Scene Build() {
        Engine.Clear();
        var s = new Scene();
        // Made before Level because behaviours wake in creation order, so NetworkManager.Singleton
        // is set before Level_Controller's Awake calls StartHost.
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
        new GameObject("Level").AddComponent<Level_Controller>();
        // The floor's top is at y = 0. The wall below spans x 1 to 2, y 0 to 5 and z 10 to 30.
        Box("Floor", Ground, new Vector3(0, -.5f, 0), new Vector3(100, 1, 100));
        Box("Wall", Wall, new Vector3(1.5f, 2.5f, 20), new Vector3(1, 5, 20));

        s.menu = new GameObject("Menu");
        s.keybind = s.menu.AddComponent<KeybindUI>();
        s.keybind.actionRef = InputActionReference.Create(UserSettings.input.UserKeybinds.Jump);
        s.menuCamera = new GameObject("MenuCamera");
        s.menuCamera.AddComponent<Camera>();
        s.label = new GameObject("RoomCode").AddComponent<TMP_Text>();
        s.label.gameObject.SetActive(false);

        var network = new GameObject("Network");
        network.AddComponent<NetworkObject>();
        network.AddComponent<InGameNetwork>();
        s.manager = Set(new GameObject("InGameManager").AddComponent<InGameManager>(), ("menu", s.menu),
            ("menuCamera", s.menuCamera), ("roomCode", s.label), ("networkPrefab", Engine.Prefab(network)));
        // Indexed by player class: the server RPC picks playerPrefabs[playerClass], so class 0 is
        // the pace-1 runner and class 1 the pace-1.5 sprinter.
        s.manager.playerPrefabs = new[] { Player("Runner", 1), Player("Sprinter", 1.5f) };
        s.manager.spawnPoints = new[] { new GameObject("Spawn0").transform, new GameObject("Spawn1").transform };
        // The server picks clientId % 2, so clients 0 and 2 spawn at Spawn0 and client 1 at
        // Spawn1.
        s.manager.spawnPoints[0].position = new Vector3(0, 1, 0);
        s.manager.spawnPoints[1].position = new Vector3(-3, 1, 0);
        // One 1/60 s frame wakes and starts every scene behaviour, which starts the host. The
        // frame is shorter than the 0.02 s fixed step, so no FixedUpdate runs yet.
        s.Run(1);
        return s;
    }

    static void Box(string name, int layer, Vector3 position, Vector3 scale) {
        var box = new GameObject(name) { layer = layer };
        box.transform.position = position;
        box.transform.localScale = scale;
        box.AddComponent<BoxCollider>();
    }

    /// <summary>Sets serialized fields, as Unity does when it loads a scene.</summary>
    static T Set<T>(T target, params (string name, object value)[] fields) {
        // GetField looks on the static type T, so a name it cannot find gives null and SetValue
        // throws.
        foreach (var (name, value) in fields)
            typeof(T).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
        return target;
    }

    static PlayerStateValues Tuning(State state, bool bobbing, float speed, float drag, float jump) =>
        new PlayerStateValues { state = state, isBobbingEnabled = bobbing, speed = speed, drag = drag, jump = jump };

    /// <summary>A player class: pace scales its ground speeds and air speed cap.</summary>
    static GameObject Player(string name, float pace) {
        var root = new GameObject(name);
        root.AddComponent<NetworkObject>();
        // The camera rig comes first, so its scripts start before the body's: Unity sets no order.
        var holder = new GameObject("CameraHolder", root.transform);
        var body = new GameObject("Body", root.transform) { layer = Body };
        body.AddComponent<BoxCollider>();
        body.AddComponent<Rigidbody>().isKinematic = true;
        var mc = body.AddComponent<Movement_Controller>();
        mc.orientation = new GameObject("Orientation", body.transform).transform;
        mc.gravity = 20;
        mc.springVars = new Movement_Controller.SpringVars { frequency = 100, dampening = 10 };
        // mc.currentState indexes this array in Status and Camera_Bobbing, so the order matters.
        // With pace 1.5 the rows give walking 54, sprinting 90 and airborne drag 12; wallrunning
        // does not scale.
        mc.states = new[] { Tuning(State.Walking, true, 36 * pace, 6, 12), Tuning(State.Sprinting, true, 60 * pace, 6, 12),
            Tuning(State.Airborne, false, .5f, 8 * pace, 9), Tuning(State.Wallrunning, false, 40, 2, 7) };
        Set(mc, ("layerMask", (LayerMask)(1 << Ground)), ("wallrunMask", (LayerMask)(1 << Wall)), ("maxWallDistance", .6f),
            ("targetWallrunHeight", 1f), ("startWallrunGrav", 2f), ("cooldownTime", .3f), ("cyoteTime", .2f), ("jumpBuffer", .2f));
        body.AddComponent<MovementDirectionCalculation>();

        Set(holder.AddComponent<Camera_Holder>(), ("target", body.transform), ("offset", new Vector3(0, .6f, 0)));
        var cam = new GameObject("Camera", holder.transform);
        var cc = cam.AddComponent<Camera_Controller>();
        cc.mc = mc;
        cc.camera = cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        // Camera_Bobbing moves the camera's own local position by up to 0.05. With frequency 12,
        // one bob cycle takes 2π/12 ≈ 0.52 s of grounded movement.
        var cb = Set(cam.AddComponent<Camera_Bobbing>(), ("mc", mc), ("frequency", 12f), ("amplitude", .05f));
        Set(new GameObject("Item", cam.transform).AddComponent<ItemHolder_Bobbing>(), ("cb", cb),
            ("posAmplitude", new Vector2(1, 1)), ("rotAmplitude", new Vector3(4, 4, 4)), ("smooth", 10f));
        Set(root.AddComponent<Player_Handler>(), ("body", body), ("camera", cam));
        // Instantiate remaps references inside the copied hierarchy, so each spawned player's mc,
        // cb, target, body and camera fields point at its own parts.
        return Engine.Prefab(root);
    }

    /// <summary>Holds the keys (a comma list of w, a, s, d, space, shift, or -) and moves the mouse
    /// by (mx, my) in each of the frames, at 60 frames a second.</summary>
    public void Run(int frames, string keys = "-", float mx = 0, float my = 0) {
        string[] controls = keys.Split(',').Where(k => k != "-")
            .Select(k => "<Keyboard>/" + (k == "shift" ? "leftShift" : k)).ToArray();
        // The same keys go in every frame, and actions perform only on a newly held key. Holding
        // space for many frames therefore performs Jump once, and not at all if the previous Run
        // already held it.
        for (int i = 0; i < frames; i++, frame++) {
            InputSystem.SetState(controls, new Vector2(mx, my));
            Engine.Frame(1 / 60f);
        }
    }

    /// <summary>Has the server spawn the player of another client.</summary>
    public void Join() => InGameNetwork.singleton.SpawnPlayer(++clients);

    /// <summary>
    /// This is null until a player owned by client 0 exists. Prefabs and inactive players are
    /// skipped, and players spawned by Join belong to other ids.
    /// </summary>
    public Player_Handler Local => Object.FindObjectsOfType<Player_Handler>().FirstOrDefault(p => p.IsOwner);

    public string Status() {
        string s = $"frame {frame}";
        if (Local is Player_Handler p) {
            var mc = p.GetComponentInChildren<Movement_Controller>();
            var cam = p.GetComponentInChildren<Camera>();
            s += $" {mc.states[mc.currentState]} {(mc.isGrounded ? "grounded" : "off-ground")} pos {mc.transform.position}"
                + $" vel {mc.rb.velocity} cam {cam.transform.rotation.eulerAngles} fov {cam.fieldOfView:F1}"
                + $" item {p.GetComponentInChildren<ItemHolder_Bobbing>().transform.localPosition}";
        }
        return s + $" menu {(menu.activeSelf ? "shown" : "hidden")} label {(label.gameObject.activeSelf ? "shown" : "hidden")} '{label.text}'";
    }
}
