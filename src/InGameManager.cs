/*
 * Sets up networking in the game scene and spawns the local player when asked. Start keeps the
 * first instance as the static singleton. If no InGameNetwork exists yet and this peer is server
 * or host, Start instantiates and network-spawns the network prefab. SpawnPlayer asks that
 * InGameNetwork for a player for the local client id, then swaps the menu and its camera for the
 * room code label.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;
using TMPro;

public class InGameManager : MonoBehaviour
{
    UserSettings settings;
    [SerializeField] private GameObject menu;
    [SerializeField] private GameObject menuCamera;

    [SerializeField] private TMP_Text roomCode;

    [SerializeField] private GameObject networkPrefab;

    [SerializeField] public GameObject[] playerPrefabs;

    [SerializeField] public Transform[] spawnPoints;

    public static InGameManager singleton;

    // Start is called before the first frame update
    private void Start()
    {
        if(singleton != null) {
            Destroy(this.gameObject);
            return;
        }
        singleton = this;
        settings = UserSettings.singleton;

        if (InGameNetwork.singleton != null)
            return;

        // Check if is server
        if (NetworkManager.Singleton.IsServer || NetworkManager.Singleton.IsHost) {
            GameObject n = Instantiate(networkPrefab);
            n.GetComponent<InGameNetwork>().GetComponent<NetworkObject>().Spawn();
        }
    }

    public void SpawnPlayer() {
        InGameNetwork.singleton.SpawnPlayer(NetworkManager.Singleton.LocalClientId);
        // A failure in the UI steps, such as an unassigned field or a missing Level_Controller, is
        // only logged; the spawn request above has already gone out.
        try {
            menuCamera.SetActive(false);
            menu.SetActive(false);

            roomCode.gameObject.SetActive(true);

            roomCode.text = Level_Controller.singleton.roomCode;
        }
        catch {
            Debug.Log("MissingReference -- InGameManager"); 
        }
    }
}
