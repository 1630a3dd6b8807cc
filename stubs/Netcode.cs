// Stand-in for Unity's Netcode for GameObjects and TextMeshPro packages (not the packages
// themselves): one process is the host, and an RPC runs in place.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public class ClientRpcAttribute : Attribute { }
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton;
        public bool IsServer, IsHost, IsClient, IsListening;
        public ulong LocalClientId;

        private void Awake() { Singleton = this; }

        /// <summary>
        /// This only sets flags and always returns true; Unity's StartHost starts a transport and
        /// can fail.
        /// </summary>
        public bool StartHost() {
            IsServer = IsHost = IsClient = IsListening = true;
            return true;
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId;
        public bool IsSpawned;

        /// <summary>Spawned objects belong to the server, client 0.</summary>
        public void Spawn() => SpawnAsPlayerObject(0);

        public void SpawnAsPlayerObject(ulong clientId) {
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (NetworkBehaviour b in FindObjectsOfType<NetworkBehaviour>())
                if (b.NetworkObject == this) b.OnNetworkSpawn();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsOwner => NetworkObject.IsSpawned && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;
        public bool IsServer => NetworkManager.IsServer;
        public bool IsClient => NetworkManager.IsClient;
        public bool IsHost => NetworkManager.IsHost;
        public virtual void OnNetworkSpawn() { }
        public virtual void OnDestroy() { }
    }
}

namespace TMPro
{
    /// <summary>
    /// Concrete here; in TextMeshPro, TMP_Text is abstract and cannot be added itself.
    /// </summary>
    public class TMP_Text : MonoBehaviour { public string text = ""; }
}
