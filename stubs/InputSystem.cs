// Stand-in for Unity's Input System package (not the package itself): actions with single bindings
// and 1D axis composites, read by control path from a keyboard and a mouse whose state the
// caller sets each frame with InputSystem.SetState.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static HashSet<string> held = new HashSet<string>();
        internal static Vector2 mouseDelta;
        internal static readonly List<InputAction> enabled = new List<InputAction>();

        /// <summary>
        /// Holds the given controls (such as "&lt;Keyboard&gt;/w") and the mouse's delta; an enabled
        /// action performs when one of its controls goes down.
        /// </summary>
        public static void SetState(IEnumerable<string> controls, Vector2 delta) {
            HashSet<string> before = held;
            held = new HashSet<string>(controls);
            mouseDelta = delta;
            // Only a key going down performs an action here, whatever its bindings. In Unity, a
            // value action such as MouseDelta also performs each time its value changes.
            foreach (InputAction a in enabled.ToList())
                if (a.bindings.SelectMany(b => b).Any(p => held.Contains(p) && !before.Contains(p))) a.Perform();
        }
        internal static float Held(string path) => held.Contains(path) ? 1 : 0;
    }

    public class InputActionMap
    {
        public readonly string name;
        readonly List<InputAction> actions = new List<InputAction>();
        public InputActionMap(string name) { this.name = name; }

        public InputAction AddAction(string name, string binding = null) {
            var action = new InputAction { name = name, actionMap = this };
            if (binding != null) action.bindings.Add(new[] { binding });
            actions.Add(action);
            return action;
        }
        public void Enable() {
            foreach (InputAction a in actions) if (!InputSystem.enabled.Contains(a)) InputSystem.enabled.Add(a);
        }
    }

    public class InputAction
    {
        public string name;
        public InputActionMap actionMap;
        /// <summary>A single control path, or a composite's negative and positive paths.</summary>
        internal readonly List<string[]> bindings = new List<string[]>();
        public event Action<CallbackContext> performed;

        internal void Perform() => performed?.Invoke(new CallbackContext { performed = true });
        bool enabled => InputSystem.enabled.Contains(this);

        public CompositeSyntax AddCompositeBinding(string composite) {
            var parts = new string[2];
            bindings.Add(parts);
            return new CompositeSyntax { parts = parts };
        }

        public TValue ReadValue<TValue>() where TValue : struct {
            // Reading a Vector2 from an action without a mouse-delta binding gives zero here,
            // whereas Unity throws for a type that does not match the control.
            if (typeof(TValue) == typeof(Vector2))
                return (TValue)(object)(enabled && bindings.Any(b => b[0] == "<Mouse>/delta") ? InputSystem.mouseDelta : Vector2.zero);
            float value = 0;
            if (enabled)
                foreach (string[] b in bindings)
                    value += b.Length == 1 ? InputSystem.Held(b[0]) : InputSystem.Held(b[1]) - InputSystem.Held(b[0]);
            return (TValue)(object)Mathf.Clamp(value, -1, 1);
        }
        public bool IsPressed() => ReadValue<float>() != 0;

        public struct CallbackContext
        {
            public bool performed { get; internal set; }
        }

        public struct CompositeSyntax
        {
            internal string[] parts;
            public CompositeSyntax With(string name, string binding) {
                parts[name == "Negative" ? 0 : 1] = binding;
                return this;
            }
        }
    }

    public class InputActionReference
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
        public override string ToString() => action.actionMap.name + "/" + action.name;
    }
}

namespace UnityEngine.InputSystem.XInput { }
namespace UnityEngine.InputSystem.LowLevel { }
namespace UnityEngine.InputSystem.Interactions { }
namespace UnityEngine.UIElements { }
