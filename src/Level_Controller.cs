using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Scene singleton that starts the game as host and keeps the room's code.
/// </summary>
public class Level_Controller : MonoBehaviour
{
    public static Level_Controller singleton;

    [HideInInspector]
    public string roomCode;

    private void Awake()
    {
        singleton = this;
        if (NetworkManager.Singleton.StartHost())
            roomCode = System.Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
    }
}
