/*
 * Sways the held item using cb's bobbing clock. Each frame it first applies the offsets computed
 * last frame, then eases both rotation and position toward sine-based targets at a rate of smooth
 * per second.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UIElements;

public class ItemHolder_Bobbing : MonoBehaviour
{
    [SerializeField] private Camera_Bobbing cb;
    [SerializeField] private Vector2 posAmplitude;
    [SerializeField] private Vector3 rotAmplitude;
    [SerializeField] private float smooth;

    private Vector3 itemRotation;
    private Vector3 itemPosition;

    // Update is called once per frame
    private void Update()
    {
        // Get time
        float _time = cb._time;

        // Move item
        transform.localPosition = itemPosition;
        transform.localRotation = Quaternion.Euler(itemRotation);

        // While cb reports bobbing off, the item holds its last offset instead of easing back to
        // rest.
        if (!cb.isEnabled) return;

        // rotate item
        itemRotation.x = Mathf.Lerp(itemRotation.x, Mathf.Abs(Mathf.Sin(_time) * rotAmplitude.x), Time.deltaTime * smooth);
        // The Abs above keeps the x tilt on one side, while y and z swing both ways; for example,
        // at _time = π/2 the y target is the full rotAmplitude.y.
        itemRotation.y = Mathf.Lerp(itemRotation.y, Mathf.Sin(_time) * rotAmplitude.y, Time.deltaTime * smooth);
        itemRotation.z = Mathf.Lerp(itemRotation.z, Mathf.Sin(_time) * rotAmplitude.z, Time.deltaTime * smooth);

        // Move item
        itemPosition = Vector3.Lerp(itemPosition, new Vector3(
            Mathf.Sin(_time) * posAmplitude.x * .1f,
            Mathf.Abs(Mathf.Cos(_time) * posAmplitude.y * .1f)),
            Time.deltaTime * smooth);
    }
}
