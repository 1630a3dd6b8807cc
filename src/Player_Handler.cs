/*
 * Marks the owner's copy as enabled; on a spawn RPC it stores the position, and 0.1 s later only
 * the owner places its body through Movement_Controller.Init.
 */
using Unity.Netcode;
using UnityEngine;





public class Player_Handler : NetworkBehaviour
{
    [HideInInspector]
    public bool isEnabled;

    [SerializeField] private GameObject body;
    [SerializeField] private GameObject camera;

    // Start is called before the first frame update
    private void Start()
    {
        isEnabled = IsOwner;
    }

    [ClientRpc]
    public void SpawnInit_ClientRpc(Vector3 _pos) {
        if (!NetworkManager.IsListening) return;
        if (!IsClient && !IsHost) return;
        // The position goes into a field because Invoke by method name passes no arguments.
        pos = _pos;
        Invoke(nameof(Spawn), 0.1f);
    }

    public void Spawn() {
        if(IsOwner)
            body.GetComponent<Movement_Controller>().Init(pos);
    }

    private Vector3 pos;
}
