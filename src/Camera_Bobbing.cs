using UnityEngine;

/// <summary>
/// Bobs the camera up and down while the player walks or sprints on the ground. Only runs for the
/// owning player.
/// </summary>
public class Camera_Bobbing : MonoBehaviour
{
    [SerializeField] private Movement_Controller mc;
    [SerializeField] private float frequency;
    [SerializeField] private float amplitude;

    [HideInInspector]
    public float _time;
    [HideInInspector]
    public bool isEnabled;

    private void Start()
    {
        enabled = mc.isEnabled;
    }

    private void Update()
    {
        isEnabled = mc.isGrounded && mc.inputs != Vector2.zero && mc.states[mc.currentState].isBobbingEnabled;
        if (!isEnabled) return;

        _time += Time.deltaTime * frequency;
        transform.localPosition = new Vector3(0, Mathf.Sin(_time) * amplitude, 0);
    }
}
