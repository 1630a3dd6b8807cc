/*
 * Builds one action map, UserKeybinds: a/d and s/w as two 1D axes (first key negative), space for
 * Jump, left shift for Sprint, and the mouse delta. Enable switches on the whole map at once.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the form the Input System generates from an actions asset.
/// </summary>
public class InputActions
{
    public UserKeybindsActions UserKeybinds = new UserKeybindsActions();

    public class UserKeybindsActions
    {
        private InputActionMap map = new InputActionMap("UserKeybinds");
        public InputAction Horizontal, Vertical, Jump, Sprint, MouseDelta;

        public UserKeybindsActions() {
            Horizontal = map.AddAction("Horizontal");
            // Holding a and d together reads 0, and d alone reads 1.
            Horizontal.AddCompositeBinding("1DAxis").With("Negative", "<Keyboard>/a").With("Positive", "<Keyboard>/d");
            Vertical = map.AddAction("Vertical");
            Vertical.AddCompositeBinding("1DAxis").With("Negative", "<Keyboard>/s").With("Positive", "<Keyboard>/w");
            Jump = map.AddAction("Jump", binding: "<Keyboard>/space");
            Sprint = map.AddAction("Sprint", binding: "<Keyboard>/leftShift");
            MouseDelta = map.AddAction("MouseDelta", binding: "<Mouse>/delta");
        }

        public void Enable() {
            map.Enable();
        }
    }
}
