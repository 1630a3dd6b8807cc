using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;

/// <summary>
/// Turns mouse delta into look rotation, tilts the camera on walls and with sideways speed, and
/// widens the field of view with speed. Only runs for the owning player.
/// </summary>
public class Camera_Controller : MonoBehaviour
{
[HideInInspector]
    public InputActions inputActions;

    public Camera camera;
    public Movement_Controller mc;
    private Rigidbody rb;
    private Transform orientation;
    [HideInInspector]
    public Vector2 mouseInput;

    [HideInInspector]
    public Vector3 rotationMod = new Vector3();
    [HideInInspector]
    private Vector3 rotation = new Vector3();
    // Start is called before the first frame update

    private void Start()
    {
        // Set twice: once before any reference is read, and again after setup. mc.isEnabled is
        // settled when the player spawns.
        enabled = mc.isEnabled;
        // Making variables work
        rb = mc.rb;
        inputActions = UserSettings.input;
        inputActions.UserKeybinds.Enable();

        orientation = mc.orientation;

        enabled = mc.isEnabled;
        if (mc.isEnabled) {
            Cursor.lockState = CursorLockMode.Locked;
        } else {
            // Non-owned copies keep their camera object but lose the listener and rendering, so
            // only the local player's camera is heard and drawn.
            GetComponentInChildren<AudioListener>().enabled = false;
            this.camera.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 velocity = transform.InverseTransformVector(rb.velocity);

        // get mouse input
        mouseInput = inputActions.UserKeybinds.MouseDelta.ReadValue<Vector2>() * UserSettings.singleton.sensitivity * .1f;

        // Do calculations to move camera
        rotation.y += mouseInput.x;
        // Mouse up lowers pitch, so y is subtracted to give non-inverted look.
        rotation.x -= mouseInput.y;

        // Clamp y axis (vertical)
        rotation.x = Mathf.Clamp(rotation.x, -90, 90);

        // Clamp Z axis (tilt)
        if (mc.states[mc.currentState].state == PlayerStateValues.PlayerState.Wallrunning) {
            // Tilt goes to -15 degrees on a left wall (index 0) and 15 on a right wall, reached at
            // a rate of 5 per second.
            rotation.z = Mathf.Lerp(rotation.z, mc.wallRayIndex == 0 ? -15 : 15, Time.deltaTime * 5) ;
        } else {
            // Sideways local speed is capped to half a degree of tilt, and the blend quickens with
            // speed, so at rest the tilt stays put.
            rotation.z = Mathf.Lerp(rotation.z, Mathf.Clamp(-velocity.x, -0.5f, 0.5f), Time.deltaTime * rb.velocity.magnitude * .4f);
        }

        // Change FOV
        camera.fieldOfView = UserSettings.singleton.fieldOfView + Mathf.Clamp(rb.velocity.magnitude * .5f, 0, 5);
        // rotationMod is added after clamping, so outside offsets can push pitch past plus or
        // minus 90.
        transform.rotation = Quaternion.Euler(rotation + rotationMod);

        // Only yaw goes to orientation, so movement stays level when looking up or down.
        orientation.rotation = Quaternion.Euler(new Vector3(0, rotation.y, 0));
    }
}
