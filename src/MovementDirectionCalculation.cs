/*
 * Writes the current state's moveDir each frame from the movement input, and Movement_Controller
 * applies it in FixedUpdate. In the air, the flat input direction becomes a capped velocity change
 * through AirMovement. Walking and sprinting turn the input into a unit direction along the ground
 * surface, and wallrunning steers along mc.wForward. It shares mc's inputs, state index and ground
 * or wall data.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UIElements;

[RequireComponent(typeof(Movement_Controller))]
public class MovementDirectionCalculation : MonoBehaviour
{
    [HideInInspector]
    public InputActions inputActions;
    [HideInInspector]
    public Movement_Controller mc;
    private Transform orientation;

    private Vector2 inputs;

    private void Start()
    {
        mc = GetComponent<Movement_Controller>();
        orientation = mc.orientation;

        inputActions = UserSettings.input;
        inputActions.UserKeybinds.Enable();

        // Only the owning player computes directions, because mc.isEnabled is already settled at
        // network spawn.
        enabled = mc.isEnabled;
    }

    // Update is called once per frame
    void Update()
    {
        inputs = mc.inputs;

        switch (mc.states[mc.currentState].state) {
            case PlayerStateValues.PlayerState.Airborne:
                mc.states[mc.currentState].moveDir = AirMovement((orientation.forward * inputs.y + orientation.right * inputs.x).normalized);
                break;
            case PlayerStateValues.PlayerState.Sprinting:
                Vector3 dirSprint = (orientation.forward * inputs.y + orientation.right * inputs.x).normalized;
                // Projecting onto the ground normal keeps the push parallel to slopes, and
                // renormalizing restores unit length.
                dirSprint = Vector3.ProjectOnPlane(dirSprint, mc.groundHit.normal);
                mc.states[mc.currentState].moveDir = dirSprint.normalized;
                break;
            case PlayerStateValues.PlayerState.Wallrunning:
                // With no forward input the player still runs along the wall; holding back
                // (inputs.y = -1) runs the opposite way along wForward.
                mc.states[mc.currentState].moveDir =  (inputs.y == 0 ? 1 : inputs.y) * mc.wForward;
                break;
            default:
                Vector3 dir = (orientation.forward * inputs.y + orientation.right * inputs.x).normalized;
                dir = Vector3.ProjectOnPlane(dir, mc.groundHit.normal);
                mc.states[mc.currentState].moveDir = dir.normalized;
                break;
        }
    }

    /// <summary>
    /// Treats the state's drag value as a speed cap along the wish direction. Example: drag 10,
    /// speed 5 and 7 already moving that way gives a step clamped to 3. Moving 7 the opposite way,
    /// the clamp becomes 17, so the full 5 is returned. At 10 or more toward the direction it
    /// returns zero. With no input the direction is zero, so the result is zero.
    /// </summary>
    private Vector3 AirMovement(Vector3 direction) {
        Vector3 velocityProj = Vector3.Project(mc.rb.velocity, direction);

        bool dotClamp = Vector3.Dot(direction, velocityProj) <= 0;

        if (velocityProj.magnitude < mc.states[mc.currentState].drag || dotClamp) {
            Vector3 returnValue = direction.normalized * mc.states[mc.currentState].speed;

            if (!dotClamp) {
                returnValue = Vector3.ClampMagnitude(returnValue, mc.states[mc.currentState].drag - velocityProj.magnitude);
            } else {
                returnValue = Vector3.ClampMagnitude(returnValue, mc.states[mc.currentState].drag + velocityProj.magnitude);
            }

            return returnValue;
        }

        return Vector3.zero;
    }
}
