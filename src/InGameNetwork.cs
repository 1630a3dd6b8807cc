using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The game's network object: the server spawns each client's player here.
/// </summary>
public class InGameNetwork : NetworkBehaviour
{
    public static InGameNetwork singleton;

    public override void OnNetworkSpawn()
    {
        singleton = this;
    }

    public void SpawnPlayer(ulong clientId) {
        SpawnPlayer_ServerRpc(clientId, UserSettings.singleton.playerClass);
    }

    /// <summary>
    /// Clients take the spawn points in turn by their id.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void SpawnPlayer_ServerRpc(ulong clientId, int playerClass) {
        InGameManager manager = InGameManager.singleton;
        Transform point = manager.spawnPoints[(int)(clientId % (ulong)manager.spawnPoints.Length)];

        GameObject player = Instantiate(manager.playerPrefabs[playerClass], point.position, point.rotation);
        player.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId);
        player.GetComponent<Player_Handler>().SpawnInit_ClientRpc(point.position);
    }
}
