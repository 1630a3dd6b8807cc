/*
 * Pins this object to the target's position plus a fixed world-space offset in each LateUpdate,
 * which runs after every Update.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UIElements;

public class Camera_Holder : MonoBehaviour
{
    [SerializeField] public Transform target;
    [SerializeField] private Vector3 offset;
    private void LateUpdate() {
        transform.position = target.position + offset;
    }
}
