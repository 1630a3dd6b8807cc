/*
 * Drives the owner's player rigidbody through ground, sprint, air and wallrun states, with
 * currentState indexing states (Update assigns 0 and 1 on the ground, 2 in the air, 3 on walls).
 * Update probes the ground, replays any buffered jump, reads input and picks the state, starting,
 * holding or ending wallruns and setting drag. The jump action's callback acts according to the
 * current state. FixedUpdate applies the ground spring, the moveDir written by
 * MovementDirectionCalculation and the accumulated _gravity. Non-owners disable this in Start and
 * never subscribe to the jump input.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;


public class Movement_Controller : NetworkBehaviour
{
    [Header("References")]
    public Transform orientation;
    /// <summary>
    /// Per-state tuning; only the entry at currentState is read, and its moveDir is rewritten every
    /// frame.
    /// </summary>
    public PlayerStateValues[] states;

    public int currentState = 0;


    [HideInInspector]
    public Rigidbody rb;

    [Header("Ground detection")]
    [SerializeField] private LayerMask layerMask;
    [SerializeField] private float maxSlopeAngle = 40;
    [HideInInspector]
    public bool isGrounded;
    [HideInInspector]
    public RaycastHit groundHit;

    [Header("Wallrun")]
    [SerializeField] private LayerMask wallrunMask;
    [SerializeField] private float maxWallDistance;
    [SerializeField] private float targetWallrunHeight;
    [SerializeField] float startWallrunGrav;
    [SerializeField] float cooldownTime;

    /// <summary>
    /// Counts down every frame; while it is positive CheckForWalls finds nothing, so a wallrun can
    /// neither start nor continue.
    /// </summary>
    float cooldownTimer = 0;

    /// <summary>
    /// Set to 0.05 when a wallrun starts; wall jumps and steering off the wall wait until it falls
    /// below zero.
    /// </summary>
    float jumpTimer = 0f;

    /// <summary>
    /// 0 when the wall was found by the left-side rays, 1 by the right-side rays; the camera tilts
    /// according to it.
    /// </summary>
    [HideInInspector]
    public int wallRayIndex;
    RaycastHit wallHit = new RaycastHit();

    /// <summary>
    /// Horizontal direction along the wall, flipped to point the way the player faces.
    /// </summary>
    [HideInInspector]
    public Vector3 wForward;

    [Header("Misc")]
    [SerializeField]
    public SpringVars springVars;

    [HideInInspector]
    public bool isEnabled = true;

    private InputActions inputActions;

    public float gravity;
    /// <summary>
    /// Downward force applied each FixedUpdate; it resets to gravity on the ground and grows by
    /// gravity per second in the air, so falls steepen over time.
    /// </summary>
    private float _gravity;

    /// <summary>
    /// Air jumps left; refilled to 1 on the ground and on every wallrun frame.
    /// </summary>
    private int airJumpCounter = 0;

    [Header("Jump buffering")]
    [SerializeField] private float cyoteTime;
    [SerializeField] private float jumpBuffer;
    /// <summary>
    /// Refilled on the ground and counting down in the air; while it is positive an airborne jump
    /// acts as a ground jump.
    /// </summary>
    private float cyoteTimeTimer;
    /// <summary>
    /// Armed by a press with no jumps left; Update retries Jumps every frame while it is positive.
    /// </summary>
    private float jumpBufferTimer;


    [HideInInspector]
    public Vector2 inputs;


    /// <summary>
    /// Grounded only when a downward ray of length localScale.y + 0.5 hits layerMask and the
    /// surface tilts under maxSlopeAngle; with 40, a 45° slope counts as airborne.
    /// </summary>
    void IsGrounded() {
        if (Physics.Raycast(transform.position, Vector3.down, out groundHit, transform.localScale.y + .5f, layerMask)) {
            if (Vector3.Angle(groundHit.normal, Vector3.up) < maxSlopeAngle) {
                isGrounded = true;
            } else {
                isGrounded = false;
            }
        } else {
            isGrounded = false; 
        }
        if (isGrounded) {
            cyoteTimeTimer = cyoteTime;
            airJumpCounter = 1;
        } else {
            cyoteTimeTimer -= Time.deltaTime;
        }
    }

    private void Awake() {
        rb = GetComponent<Rigidbody>();
        inputActions = UserSettings.input;
    }

    private void Start() {
        isEnabled = IsOwner;

        if(!isEnabled) {
            enabled = isEnabled;
            return;
        }
        inputActions.UserKeybinds.Jump.performed += Jumps;
    }

    public override void OnNetworkSpawn() {
        // Settled at spawn, before any Start on the player reads it.
        isEnabled = IsOwner;
    }

    public override void OnDestroy() {
        // The input outlives this body, so its jump handler comes off with it.
        inputActions.UserKeybinds.Jump.performed -= Jumps;
        base.OnDestroy();
    }

    /// <summary>
    /// Moves the body to the spawn point, then hands it to physics 0.1 s later through
    /// RemoveKineticRB.
    /// </summary>
    public void Init(Vector3 pos) {
        transform.position = pos;

        Invoke(nameof(RemoveKineticRB), 0.1f);
    }

    void RemoveKineticRB() {
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.isKinematic = false;
    }

    /// <summary>
    /// Runs from the jump action and from Update's buffer replay, whose empty context reports
    /// performed as false, so a replay never re-arms the buffer.
    /// </summary>
    void Jumps(InputAction.CallbackContext context) {
        switch (states[currentState].state) {
            case PlayerStateValues.PlayerState.Airborne:

                // COUNTDOWN
                if (cyoteTimeTimer > 0) {
                    // A coyote jump spends the grace time, not an air jump.
                    cyoteTimeTimer = 0;
                    rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z);
                    return;
                }
                // Out of jumps: a real press arms the buffer so the jump still fires if a state
                // allows it before the buffer lapses, for example on landing.
                if (airJumpCounter == 0) {
                    if(context.performed == true) {
                        Debug.Log("Jump");
                        jumpBufferTimer = jumpBuffer;
                    }
                    break;
                }
                airJumpCounter--;
                rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z);
                // Resetting _gravity drops the downward force built up during the fall.
                _gravity = gravity;
                break;
            case PlayerStateValues.PlayerState.Wallrunning:
                jumpBufferTimer = 0;
                // Presses inside the 0.05 s start window are dropped; later ones jump off the
                // wall.
                if (jumpTimer < 0) {
                    StopWallrun(true);
                    break;
                }
                break;
            default:
                jumpBufferTimer = 0;
                rb.velocity = new Vector3(rb.velocity.x, states[currentState].jump, rb.velocity.z);
                break;
        }
    }

    private void Update()
    {
        IsGrounded();

        // In the air with no jumps left, the retry only lets the buffer lapse; once on the ground
        // it jumps and clears the buffer.
        if(jumpBufferTimer > 0) {
            jumpBufferTimer -= Time.deltaTime;
            Jumps(new InputAction.CallbackContext());
        }

        // Changing inputs
         inputs = new Vector2(inputActions.UserKeybinds.Horizontal.ReadValue<float>(), inputActions.UserKeybinds.Vertical.ReadValue<float>());

        cooldownTimer -= Time.deltaTime;
        jumpTimer -= Time.deltaTime;
        if(isGrounded) {
            // Sprinting needs the sprint key plus full forward input, with Vertical exactly 1.
            if (inputActions.UserKeybinds.Sprint.IsPressed() && inputActions.UserKeybinds.Vertical.ReadValue<float>() == 1) {
                currentState = 1;
            } else {
                currentState = 0;
            }
            _gravity = gravity;
            rb.drag = states[currentState].drag;
        } else {
            // A wallrun starts when none is running, a wall is in reach after the cooldown, and
            // the input does not point away from that wall.
            if (currentState != 3 && CheckForWalls() && CheckStartDir()) {
                Debug.Log("Test");
                CheckForWalls();
                currentState = 3;
                StartWallrun();
                // An impulse into the wall pulls the player onto it.
                rb.AddForce(-wallHit.normal * 15, ForceMode.Impulse);
            } else if (currentState == 3){
                Wallrun();

                rb.drag = states[currentState].drag;

                // Check if walls still exists
                if (!CheckForWalls()) {
                    StopWallrun(false);
                    currentState = 2;
                }
            } else {
                currentState = 2;
                rb.drag = 0;
            }
            // After one second airborne, _gravity has grown by one full gravity.
            _gravity += Time.deltaTime * gravity;
        }
    }

    /// <summary>
    /// With no input any wall qualifies. Otherwise the input's dot with the wall normal that
    /// CheckForWalls just stored must be at most 0.2, so steering straight away (dot 1) fails.
    /// </summary>
    bool CheckStartDir() {
        if(inputs == Vector2.zero) {
            return true;
        }
        return Vector3.Dot((orientation.right * inputs.x + orientation.forward * inputs.y).normalized, wallHit.normal) <= .2f;
    }

    /// <summary>
    /// Casts three rays on the left at -35°, 0° and 35° around -orientation.right, then three on
    /// the right, and stops at the first hit. It stores that hit in wallHit and the side in
    /// wallRayIndex, so a left wall wins when both sides are in reach.
    /// </summary>
    bool CheckForWalls() {
        if (cooldownTimer > 0) {
            return false;
        }

        for (int i = -35; i <= 35; i += 35) {
            if (Physics.Raycast(transform.position, Quaternion.Euler(0, i, 0) * (orientation.right * -1), out wallHit, maxWallDistance + .5f, wallrunMask)) {
                wallRayIndex = 0;
                return true;
            } else {
                Debug.DrawLine(orientation.position, transform.position + Quaternion.Euler(0, i, 0) * (orientation.right * -1), Color.blue);
            }
        }

        for (int i = -35; i <= 35; i += 35) {
            if (Physics.Raycast(transform.position, Quaternion.Euler(0, i, 0) * orientation.right, out wallHit, maxWallDistance + .5f, wallrunMask)) {
                wallRayIndex = 1;
                return true;
            } else {
                Debug.DrawLine(orientation.position, transform.position + Quaternion.Euler(0, i, 0) * orientation.right, Color.blue);
            }
        }
        return false;
    }

    void StartWallrun() {
        // The cross product of the wall normal with up is horizontal and runs along the wall.
        wForward = Vector3.Cross(wallHit.normal, Vector3.up);

        bool CheckGround = Physics.Raycast(transform.position, Vector3.down, targetWallrunHeight + 1, layerMask);

        jumpTimer = 0.05f;

        if (Vector3.Dot(orientation.forward, wForward) < 0) {
            wForward *= -1;
        }

        // After the flip above, the dot is zero or positive, so -wForward is chosen only when it
        // is exactly zero.
        if(Vector3.Dot(wForward, orientation.forward) > 0) {
            rb.velocity = wForward * rb.velocity.magnitude * .75f;
        } else {
            rb.velocity = -wForward * rb.velocity.magnitude * .75f;
        }

        if (CheckGround) {
            if (rb.velocity.y > 3) {
                rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
                rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, 3, 8), rb.velocity.z);
                _gravity = -gravity * 2;
            }
            return;
        }

        if(rb.velocity.y > 3) {
            rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
            rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, 3, 8), rb.velocity.z);
            _gravity = -gravity;
        } else if(rb.velocity.y < -3) {
            rb.AddForce(Vector3.up * 4, ForceMode.Impulse);
            rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(rb.velocity.y, -5, -3), rb.velocity.z);
            _gravity = -gravity * 2;
        }
        // Every start ends with _gravity at startWallrunGrav.
        _gravity = startWallrunGrav;
    }

    /// <summary>
    /// Refills the air jump and keeps wForward facing the view. After the start window it ends the
    /// run when the player steers away, meaning right input on a left wall (index 0) or left input
    /// on a right wall, with a small push off.
    /// </summary>
    void Wallrun() {

        airJumpCounter = 1;

        if (Vector3.Dot(orientation.forward, wForward) < 0) {
            wForward *= -1;
        }

        if (jumpTimer < 0) {
            if (wallRayIndex == 0 ? inputs.x == 1 : inputs.x == -1 ) {
                StopWallrun(false);
                rb.AddForce(wallHit.normal * 2, ForceMode.Impulse);
            }    
        }
    }

    /// <summary>
    /// A wall jump gets a short cooldown plus a push away and up. Otherwise the cooldown is seven
    /// times as long.
    /// </summary>
    void StopWallrun(bool wallJump) {
        // Grounded exits go to state 1 and airborne ones to 2. A wall jump then uses that state's
        // jump value, replacing vertical speed with jump both along the wall normal and up.
        _gravity = gravity;

        if(isGrounded) {
            currentState = 1;
        } else {
            currentState = 2;
        }

        if(wallJump) {
            cooldownTimer = cooldownTime;
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z) + wallHit.normal * states[currentState].jump + Vector3.up * states[currentState].jump;
            return;
        }

        // Without a jump the cooldown is 7 × cooldownTime, and no wall can catch the player until
        // it runs out.
        cooldownTimer  = cooldownTime * 7;
        
    }

    /// <summary>
    /// Holds the body about one unit above the ground hit with force (hit.y + 1 − y)·frequency −
    /// vy·dampening, applied only upward; 0.2 below target with frequency 100 and vy 0 gives 20.
    /// </summary>
    void Spring() {
        
        if (!isGrounded) return;

        Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, transform.localScale.y + 0.5f, layerMask);

        var vel = ((hit.point.y + 1 - transform.position.y) * springVars.frequency) - rb.velocity.y * springVars.dampening;

        if(vel > 0) {
            rb.AddForce(Vector3.up * vel);
        }
    }


    void FixedUpdate()
    {
        Spring();

        // Airborne moveDir is already a capped velocity change, so it is applied as
        // VelocityChange; other states scale the unit moveDir by speed as a force.
        if (states[currentState].state == PlayerStateValues.PlayerState.Airborne) {
            rb.AddForce(states[currentState].moveDir, ForceMode.VelocityChange);
            rb.AddForce(Vector3.down * _gravity);
        } else {
            rb.AddForce(states[currentState].moveDir * states[currentState].speed + (Vector3.down * _gravity));
        }

        // Once the cooldown is over, a steady pull into the wall keeps the wallrunner in contact.
        if (states[currentState].state == PlayerStateValues.PlayerState.Wallrunning) {
            if (cooldownTimer < 0)
                rb.AddForce(-wallHit.normal * 10);
        }
    }

    /// <summary>
    /// Spring tuning: frequency scales the height error and dampening scales the vertical speed.
    /// </summary>
    [System.Serializable]
    public struct SpringVars {
        public float frequency;
        public float dampening;
    }
}
