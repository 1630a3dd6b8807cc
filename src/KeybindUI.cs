/*
 * Bundles a label, an input action reference and a negative-binding flag for one keybind; ToString
 * forwards to the reference.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

public class KeybindUI : MonoBehaviour
{
    public TMPro.TMP_Text txt;
    public InputActionReference actionRef;
    public bool isNegativeBinding;

    public override string ToString()
    {
        return actionRef.ToString();
    }
}
