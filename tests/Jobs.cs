/*
 * Exercises hosting, spawning, movement states, camera and manager behaviour through Scene.Build
 * and Scene.Run, which the tests call with a frame count, an optional key list such as "w,shift"
 * and sometimes two mouse values. Most tests start from Spawned and then read the local player's
 * Movement_Controller, state name and camera through the small helpers. Put moves the body and
 * clears its velocity so that the air and wall tests begin from a known spot. Angles are read
 * through eulerAngles in 0 to 360 and passed through Signed where their sign matters.
 */
using System;
using System.IO;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Jobs
{
    /// <summary>
    /// The settings are replaced before the scene is built and the player is spawned, so the class
    /// index is in place at spawn; the 30 frames then let the body settle before any measurement.
    /// </summary>
    static Scene Spawned(int playerClass = 0) {
        UserSettings.singleton = new UserSettings { playerClass = playerClass };
        var s = Scene.Build();
        s.manager.SpawnPlayer();
        s.Run(30);
        return s;
    }
    static Movement_Controller Mc(Scene s) => s.Local.GetComponentInChildren<Movement_Controller>();
    /// <summary>
    /// Indexes states by currentState and relies on the state value's ToString giving its name,
    /// which StateValuesGiveTheirStateName checks.
    /// </summary>
    static string State(Scene s) => Mc(s).states[Mc(s).currentState].ToString();
    static Transform Cam(Scene s) => s.Local.GetComponentInChildren<Camera>().transform;
    /// <summary>
    /// Folds a 0-to-360 reading into -180 to 180: 350 gives 530 % 360 - 180 = -10, and 10 stays 10.
    /// </summary>
    static float Signed(float degrees) => (degrees + 180) % 360 - 180;
    /// <summary>Lifts the body, at rest, to a place in the air, such as beside the wall (x 1 to 2, z 10 to 30).</summary>
    static Movement_Controller Put(Scene s, float y, float z) {
        Movement_Controller mc = Mc(s);
        mc.transform.position = new Vector3(0, y, z);
        mc.rb.velocity = Vector3.zero;
        return mc;
    }

    [Fact]
    public void HostingSpawnsThePlayerAtItsPointAndShowsTheRoomCode() {
        Scene s = Spawned();
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Equal(0, Mc(s).transform.position.x, 2);
        Assert.False(Mc(s).rb.isKinematic);
        Assert.False(s.menu.activeSelf || s.menuCamera.activeSelf);
        Assert.True(s.label.gameObject.activeSelf);
        Assert.Equal(6, s.label.text.Length);
        Assert.Equal(Level_Controller.singleton.roomCode, s.label.text);
    }

    [Fact]
    public void AnotherClientsPlayerStaysPassive() {
        Scene s = Spawned();
        s.Join();
        s.Run(30, "w");
        // Single also asserts that exactly one Player_Handler is not locally owned; the held w
        // should move only the local body past z 1 while the remote stays at its spawn (-3, 0).
        Player_Handler remote = UnityEngine.Object.FindObjectsOfType<Player_Handler>().Single(p => !p.IsOwner);
        Movement_Controller mc = remote.GetComponentInChildren<Movement_Controller>();
        Assert.Equal(new[] { -3f, 0 }, new[] { mc.transform.position.x, mc.transform.position.z });
        Assert.False(mc.enabled || remote.GetComponentInChildren<Camera_Controller>().enabled);
        Assert.False(remote.GetComponentInChildren<Camera>().enabled || remote.GetComponentInChildren<AudioListener>().enabled);
        Assert.True(Mc(s).transform.position.z > 1);
    }

    [Fact]
    public void SettingsPickTheClassScaleLookAndSetTheBaseFieldOfView() {
        Scene s = Spawned(1);
        Assert.StartsWith("Sprinter", s.Local.gameObject.name);
        UserSettings.singleton.sensitivity = 20;
        UserSettings.singleton.fieldOfView = 70;
        // One frame of mouse x 3 at sensitivity 20 is expected to give 6 degrees of yaw, and the
        // field of view to stay within half a degree above the configured 70.
        s.Run(1, "-", 3, 0);
        Assert.Equal(6, Cam(s).rotation.eulerAngles.y, 2);
        Assert.InRange(s.Local.GetComponentInChildren<Camera>().fieldOfView, 70, 70.5f);
    }

    [Fact]
    public void WalkingAndSprintingRideTheSpringAndSprintNeedsFullForwardInput() {
        Scene s = Spawned();
        s.Run(60, "w");
        Assert.Equal("Walking", State(s));
        Assert.Equal(.8f, Mc(s).transform.position.y, 1);
        Assert.Equal(6, Mc(s).rb.velocity.z, 0);
        s.Run(60, "w,shift");
        Assert.Equal("Sprinting", State(s));
        Assert.Equal(10, Mc(s).rb.velocity.z, 0);
        // One frame of backward input, even with shift held, is expected to drop sprint back to
        // walking.
        s.Run(1, "s,shift");
        Assert.Equal("Walking", State(s));
    }

    [Fact]
    public void GroundJumpLeavesTheGround() {
        Scene s = Spawned();
        s.Run(15, "space");
        Assert.False(Mc(s).isGrounded);
        Assert.True(Mc(s).transform.position.y > 1.5f);
        // These frames, including a jump press, run after the local player is destroyed and only
        // check that nothing throws.
        UnityEngine.Object.Destroy(s.Local.gameObject);
        s.Run(1);
        s.Run(1, "space");
    }

    [Fact]
    public void CoyoteJumpKeepsTheAirJumpAndALateJumpIsBuffered() {
        Scene s = Spawned();
        Movement_Controller mc = Put(s, 6, 0);
        // After three frames of falling from 6, the first press should lift the body above 8, the
        // second above 5, and the third should leave vertical speed lower than before.
        s.Run(3);
        s.Run(1, "space");
        Assert.True(mc.rb.velocity.y > 8);
        s.Run(2);
        s.Run(1, "space");
        Assert.True(mc.rb.velocity.y > 5);
        s.Run(2);
        float before = mc.rb.velocity.y;
        s.Run(1, "space");
        Assert.True(mc.rb.velocity.y < before);
        while (mc.transform.position.y > 2.2f) s.Run(1);
        s.Run(1, "space");
        s.Run(15);
        Assert.True(mc.transform.position.y > 1.5f);
    }

    [Fact]
    public void AirInputAddsSpeedUpToTheCapWhileBrakingStaysAvailable() {
        Scene s = Spawned();
        Movement_Controller mc = Put(s, 40, 0);
        s.Run(40, "w");
        Assert.Equal(8, mc.rb.velocity.z, 2);
        // A speed of 20, above the cap of 8 that forward input builds in the air, is expected to
        // survive more forward input while backward input still lowers it.
        mc.rb.velocity = new Vector3(0, 0, 20);
        s.Run(5, "w");
        Assert.Equal(20, mc.rb.velocity.z, 2);
        s.Run(5, "s");
        Assert.True(mc.rb.velocity.z < 19);
    }

    [Fact]
    public void WallrunRunsAlongTheWallTiltsTheCameraAndStopsAtItsEnd() {
        Scene s = Spawned();
        Movement_Controller mc = Put(s, 3, 26);
        // Starting at z 26, forward input should begin a wallrun with 5 to 15 degrees of camera
        // roll, and 20 more frames should carry the body past z 30 into Airborne.
        s.Run(20, "w");
        Assert.Equal("Wallrunning", State(s));
        Assert.True(mc.rb.velocity.z > 5);
        Assert.InRange(Cam(s).rotation.eulerAngles.z, 5, 15);
        s.Run(20, "w");
        Assert.True(mc.transform.position.z > 30);
        Assert.Equal("Airborne", State(s));
    }

    [Fact]
    public void WallrunIsBlockedByInputAwayAndByTheDropOffsLongerCooldown() {
        Scene s = Spawned();
        Movement_Controller mc = Put(s, 3, 15);
        s.Run(5, "a");
        Assert.Equal("Airborne", State(s));
        Put(s, 3, 15);
        s.Run(10);
        Assert.Equal("Wallrunning", State(s));
        s.Run(1, "space");
        Assert.Equal("Airborne", State(s));
        // The jump off is expected to push the body toward negative x and upward, both faster than
        // 5.
        Assert.True(mc.rb.velocity.x < -5 && mc.rb.velocity.y > 5);
        s.Run(30);
        Put(s, 3, 15);
        s.Run(5);
        Assert.Equal("Wallrunning", State(s));
        s.Run(5, "a");
        Assert.Equal("Airborne", State(s));
        s.Run(30);
        Put(s, 3, 15);
        s.Run(5);
        // After the drop-off with a, the same 30 frames that sufficed after the jump must not be
        // enough to start another wallrun.
        Assert.Equal("Airborne", State(s));
    }

    [Fact]
    public void MouseLookTurnsTiltsWidensAndClampsPitch() {
        Scene s = Spawned();
        s.Run(1, "-", 4.5f, 0);
        Assert.Equal(4.5f, Mc(s).orientation.rotation.eulerAngles.y, 2);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        s.Run(60, "d");
        Assert.InRange(Signed(Cam(s).rotation.eulerAngles.z), -.5f, -.3f);
        Assert.True(s.Local.GetComponentInChildren<Camera>().fieldOfView > 92.5f);
        s.Run(10, "-", 0, -100);
        // Mouse y of -100 per frame should stop at looking straight down, so one frame back reads
        // a pitch of 80.
        Assert.Equal(-1, Cam(s).forward.y, 3);
        s.Run(1, "-", 0, 10);
        Assert.Equal(80, Cam(s).rotation.eulerAngles.x, 2);
    }

    [Fact]
    public void CameraHolderFollowsTheBodyWithoutItsRotation() {
        Scene s = Spawned();
        Mc(s).transform.rotation = Quaternion.Euler(0, 90, 0);
        s.Run(20, "w");
        Transform holder = s.Local.GetComponentInChildren<Camera_Holder>().transform;
        // ToString rounds to two decimals, so float noise below that cannot fail the position
        // check.
        Assert.Equal((Mc(s).transform.position + new Vector3(0, .6f, 0)).ToString(), holder.position.ToString());
        Assert.Equal(0, holder.rotation.eulerAngles.y);
    }

    [Fact]
    public void BobbingRunsWhileWalkingAndTheItemSwaysWithIt() {
        Scene s = Spawned();
        Camera_Bobbing cb = s.Local.GetComponentInChildren<Camera_Bobbing>();
        Transform item = s.Local.GetComponentInChildren<ItemHolder_Bobbing>().transform;
        float yaw = 0;
        for (int i = 0; i < 60; i++) {
            s.Run(1, "w");
            // Keeps the largest sway by size, whichever side it falls on.
            yaw = Math.Max(yaw, Math.Abs(Signed(item.localRotation.eulerAngles.y)));
        }
        Assert.True(yaw > 1.5f);
        Assert.NotEqual(0, cb.transform.localPosition.y);
        s.Run(2);
        // The bob timer and item pose captured after two idle frames should stay unchanged while
        // idle, and the timer also while moving in the air.
        float time = cb._time;
        string pose = item.localPosition.ToString();
        s.Run(10);
        Assert.Equal(time, cb._time);
        Assert.Equal(pose, item.localPosition.ToString());
        Put(s, 20, 0);
        s.Run(5, "w");
        Assert.Equal(time, cb._time);
    }

    [Fact]
    public void KeybindLabelNamesItsAction() {
        Assert.Equal("UserKeybinds/Jump", Scene.Build().keybind.ToString());
    }

    [Fact]
    public void StateValuesGiveTheirStateName() {
        Movement_Controller mc = Scene.Build().manager.playerPrefabs[0].GetComponentInChildren<Movement_Controller>();
        Assert.Equal("Sprinting", mc.states[1].ToString());
    }

    [Fact]
    public void ASecondInGameManagerDestroysItself() {
        Scene s = Scene.Build();
        InGameManager second = new GameObject("Second").AddComponent<InGameManager>();
        s.Run(1);
        Assert.True(second == null);
        Assert.Same(s.manager, InGameManager.singleton);
    }

    [Fact]
    public void AMissingUiReferenceIsLoggedAndThePlayerStillSpawns() {
        Scene s = Scene.Build();
        // Reflection clears the private roomCode field, and the redirected error stream lets the
        // test search the logged message.
        typeof(InGameManager).GetField("roomCode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s.manager, null);
        var log = new StringWriter();
        Console.SetError(log);
        s.manager.SpawnPlayer();
        s.Run(30);
        Assert.Contains("MissingReference -- InGameManager", log.ToString());
        Assert.False(Mc(s).rb.isKinematic);
    }
}
