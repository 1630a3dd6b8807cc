/*
 * Tuning for one movement state: its kind, a bobbing flag, speed, drag, jump and a per-frame
 * moveDir. ToString returns the state's enum name.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UIElements;

[System.Serializable]
public struct PlayerStateValues
{
    // Player states
    public enum PlayerState {
        Airborne,
        Walking,
        Sprinting,
        Wallrunning
    }

    public PlayerState state;
    public bool isBobbingEnabled; 

    public float speed;
    /// <summary>
    /// Used as rigidbody drag on the ground and on walls, and as the air speed cap in AirMovement.
    /// </summary>
    public float drag;
    public float jump;
    
    [HideInInspector]
    public Vector3 moveDir;

    public override string ToString() {
        return System.Enum.GetName(typeof(PlayerState), state);
    }

}
