// Stands in for Unity's Input System package (devices, controls, actions, UI input module).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        public string name { get; internal set; }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }

    // Holds the state the host set for the current frame; edges compare with the frame before.
    public class ButtonControl : InputControl<float>
    {
        internal bool held, pulse, down;
        internal int downFrame = int.MinValue;
        public bool isPressed { get { return down; } }
        public bool wasPressedThisFrame { get { return downFrame == StandIn.Devices.frame; } }
        public override float ReadValue() { return down ? 1f : 0f; }

        internal void Advance(int frame)
        {
            bool now = held || pulse;
            // A pulse counts as a new press even while the button is already held. The Input
            // System reports wasPressedThisFrame only when the button goes from released to
            // pressed.
            if (now && (!down || pulse)) downFrame = frame;
            down = now;
            pulse = false;
        }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2 value;
        public override Vector2 ReadValue() { return value; }
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key { None, Space, Enter, Tab, C, L, M, Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Escape, LeftArrow, RightArrow, UpArrow, DownArrow }

    public abstract class InputDevice
    {
        protected readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public string name { get; protected set; }

        protected T Add<T>(string controlName, T control) where T : InputControl
        {
            control.name = controlName;
            controls[controlName] = control;
            return control;
        }

        public InputControl TryGetChildControl(string controlName)
        {
            controls.TryGetValue(controlName, out InputControl c);
            return c;
        }

        internal IEnumerable<InputControl> allControls { get { return controls.Values; } }
    }

    public class Keyboard : InputDevice
    {
        static Keyboard instance;
        /// <summary>
        /// Keyboard.current is never null here, because it builds the keyboard on first read; in
        /// the Input System it is null while no keyboard is attached.
        /// </summary>
        public static Keyboard current { get { StandIn.Devices.Touch(); return instance ??= new Keyboard(); } }
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        Keyboard()
        {
            name = "Keyboard";
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k == Key.None) continue;
                string n = k.ToString();
                n = n.StartsWith("Digit") ? n.Substring(5) : char.ToLowerInvariant(n[0]) + n.Substring(1);
                keys[k] = Add(n, new KeyControl());
            }
        }

        public KeyControl enterKey => keys[Key.Enter];
        public KeyControl leftArrowKey => keys[Key.LeftArrow]; public KeyControl rightArrowKey => keys[Key.RightArrow];
        public KeyControl upArrowKey => keys[Key.UpArrow]; public KeyControl downArrowKey => keys[Key.DownArrow];
    }

    public class Mouse : InputDevice
    {
        static Mouse instance;
        /// <summary>
        /// Mouse.current is never null here, because it builds the mouse on first read; in the
        /// Input System it is null while no mouse is attached.
        /// </summary>
        public static Mouse current { get { StandIn.Devices.Touch(); return instance ??= new Mouse(); } }

        Mouse()
        {
            name = "Mouse";
            position = Add("position", new Vector2Control());
            delta = Add("delta", new Vector2Control());
            leftButton = Add("leftButton", new ButtonControl());
            rightButton = Add("rightButton", new ButtonControl());
        }

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
    }

    public enum InputActionType { Value, Button }

    // Bindings are paths such as "<Keyboard>/tab" or "<Mouse>/leftButton".
    public class InputAction
    {
        readonly List<string> bindingList = new List<string>();
        bool enabled;

        /// <summary>
        /// The name and type are dropped in this stub, while the Input System's action keeps both
        /// (its name and type properties).
        /// </summary>
        public InputAction(string name, InputActionType type, string binding)
        {
            AddBinding(binding);
        }

        public void AddBinding(string path) { bindingList.Add(path); }

        public void Enable() { enabled = true; }

        List<InputControl> controls
        {
            get
            {
                var list = new List<InputControl>();
                foreach (string b in bindingList)
                {
                    InputControl c = StandIn.Devices.FindControl(b);
                    if (c != null) list.Add(c);
                }
                return list;
            }
        }

        bool AnyButton(Func<ButtonControl, bool> test)
        {
            if (!enabled) return false;
            foreach (InputControl c in controls)
                if (c is ButtonControl b && test(b)) return true;
            return false;
        }

        /// <summary>
        /// Only bound button controls can make the action trigger here, and a bound Vector2 control
        /// never does. In the Input System, a Value action is performed when its value changes.
        /// </summary>
        public bool triggered { get { return AnyButton(b => b.wasPressedThisFrame); } }
    }
}

namespace UnityEngine.InputSystem.UI
{
    // Unity's UI input module, here only for PointersManager's using of this namespace; the host sends the pointer events itself.
    public class InputSystemUIInputModule : EventSystems.BaseInputModule { }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.InputSystem;
    using UnityEngine.InputSystem.Controls;

    // The stand-in's own (not Unity's): the host sets here the devices' state for the next frame.
    public static class Devices
    {
        internal static int frame;
        static bool hooked;
        static Vector2 pendingPosition, pendingDelta;
        static GameObject pointerOver;

        internal static void Touch()
        {
            if (hooked) return;
            hooked = true;
            Host.FrameStarting += NextFrame;
            Host.Resetting += Reset;
        }

        static void NextFrame()
        {
            frame++;
            Mouse m = Mouse.current;
            m.position.value = pendingPosition;
            m.delta.value = pendingDelta;
            pendingDelta = Vector2.zero;
            foreach (InputDevice d in new InputDevice[] { Keyboard.current, m })
                foreach (var c in d.allControls)
                    if (c is ButtonControl b) b.Advance(frame);
        }

        // A control by name ("tab", "enter", "1", "digit1", "leftButton") or binding path ("<Keyboard>/tab").
        public static InputControl FindControl(string nameOrPath)
        {
            Touch();
            string device = null, control = nameOrPath.Trim();
            int slash = control.IndexOf('/');
            if (slash >= 0)
            {
                device = control.Substring(0, slash).Trim('<', '>');
                control = control.Substring(slash + 1);
            }
            if (control.StartsWith("digit", StringComparison.OrdinalIgnoreCase) && control.Length == 6) control = control.Substring(5);
            InputControl c = null;
            if (device == null || device == "Keyboard") c = Keyboard.current.TryGetChildControl(control);
            if (c == null && (device == null || device == "Mouse" || device == "Pointer")) c = Mouse.current.TryGetChildControl(control);
            return c;
        }

        static ButtonControl Button(string name)
        {
            return FindControl(name) as ButtonControl ?? throw new ArgumentException("No button control named " + name);
        }

        public static void PressKey(string controlName) { Button(controlName).pulse = true; }
        public static void SetMouseButton(string button, bool down) { Button(button).held = down; }

        public static void SetMousePosition(Vector2 position)
        {
            Touch();
            pendingDelta += position - pendingPosition;
            pendingPosition = position;
        }

        public static void SetMouseDelta(Vector2 delta) { Touch(); pendingDelta += delta; }

        public static GameObject PointerOver { get { return pointerOver; } }
        public static void SetPointerOver(GameObject go) { pointerOver = go; }

        // Types into the selected input field, if it is focused, as the keyboard would.
        public static bool TypeText(string text)
        {
            EventSystem es = EventSystem.current;
            UI.InputField field = es != null && es.currentSelectedGameObject != null ? es.currentSelectedGameObject.GetComponent<UI.InputField>() : null;
            if (field == null || !field.isFocused || !field.interactable) return false;
            field.text += text;
            return true;
        }

        public static void Reset()
        {
            pointerOver = null;
            pendingPosition = pendingDelta = Vector2.zero;
            foreach (InputDevice d in new InputDevice[] { Keyboard.current, Mouse.current })
                foreach (var c in d.allControls)
                {
                    if (c is ButtonControl b) { b.held = b.pulse = b.down = false; b.downFrame = int.MinValue; }
                    if (c is Vector2Control v) v.value = Vector2.zero;
                }
        }
    }
}
