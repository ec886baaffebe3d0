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
        public InputDevice device { get; internal set; }
        public string path { get { return "/" + device.name + "/" + name; } }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }

    // Holds the state the host set for the current frame; edges compare with the frame before.
    public class ButtonControl : InputControl<float>
    {
        internal bool held, pulse, down;
        internal int downFrame = int.MinValue, upFrame = int.MinValue;
        public bool isPressed { get { return down; } }
        public bool wasPressedThisFrame { get { return downFrame == StandIn.Devices.frame; } }
        public bool wasReleasedThisFrame { get { return upFrame == StandIn.Devices.frame; } }
        public override float ReadValue() { return down ? 1f : 0f; }

        internal void Advance(int frame)
        {
            bool now = held || pulse;
            if (now && (!down || pulse)) downFrame = frame;
            if (!now && down) upFrame = frame;
            down = now;
            pulse = false;
        }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; internal set; }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2 value;
        public override Vector2 ReadValue() { return value; }
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
        Backspace, PageDown, PageUp, Home, End, Insert, Delete, NumpadEnter
    }

    public abstract class InputDevice
    {
        protected readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public string name { get; protected set; }

        protected T Add<T>(string controlName, T control) where T : InputControl
        {
            control.name = controlName;
            control.device = this;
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
                keys[k] = Add(n, new KeyControl { keyCode = k });
            }
        }

        public KeyControl this[Key key] { get { return keys[key]; } }
        public KeyControl spaceKey => keys[Key.Space]; public KeyControl enterKey => keys[Key.Enter]; public KeyControl tabKey => keys[Key.Tab]; public KeyControl escapeKey => keys[Key.Escape];
        public KeyControl backspaceKey => keys[Key.Backspace]; public KeyControl deleteKey => keys[Key.Delete]; public KeyControl numpadEnterKey => keys[Key.NumpadEnter]; public KeyControl leftArrowKey => keys[Key.LeftArrow];
        public KeyControl rightArrowKey => keys[Key.RightArrow]; public KeyControl upArrowKey => keys[Key.UpArrow]; public KeyControl downArrowKey => keys[Key.DownArrow]; public KeyControl leftShiftKey => keys[Key.LeftShift];
        public KeyControl rightShiftKey => keys[Key.RightShift]; public KeyControl leftCtrlKey => keys[Key.LeftCtrl]; public KeyControl rightCtrlKey => keys[Key.RightCtrl]; public KeyControl leftAltKey => keys[Key.LeftAlt];
        public KeyControl rightAltKey => keys[Key.RightAlt]; public KeyControl digit1Key => keys[Key.Digit1]; public KeyControl digit2Key => keys[Key.Digit2]; public KeyControl digit3Key => keys[Key.Digit3];
        public KeyControl digit4Key => keys[Key.Digit4]; public KeyControl digit5Key => keys[Key.Digit5]; public KeyControl digit6Key => keys[Key.Digit6]; public KeyControl digit7Key => keys[Key.Digit7];
        public KeyControl digit8Key => keys[Key.Digit8]; public KeyControl digit9Key => keys[Key.Digit9]; public KeyControl digit0Key => keys[Key.Digit0]; public KeyControl aKey => keys[Key.A];
        public KeyControl bKey => keys[Key.B]; public KeyControl cKey => keys[Key.C]; public KeyControl dKey => keys[Key.D]; public KeyControl eKey => keys[Key.E];
        public KeyControl fKey => keys[Key.F]; public KeyControl gKey => keys[Key.G]; public KeyControl hKey => keys[Key.H]; public KeyControl iKey => keys[Key.I];
        public KeyControl jKey => keys[Key.J]; public KeyControl kKey => keys[Key.K]; public KeyControl lKey => keys[Key.L]; public KeyControl mKey => keys[Key.M];
        public KeyControl nKey => keys[Key.N]; public KeyControl oKey => keys[Key.O]; public KeyControl pKey => keys[Key.P]; public KeyControl qKey => keys[Key.Q];
        public KeyControl rKey => keys[Key.R]; public KeyControl sKey => keys[Key.S]; public KeyControl tKey => keys[Key.T]; public KeyControl uKey => keys[Key.U];
        public KeyControl vKey => keys[Key.V]; public KeyControl wKey => keys[Key.W]; public KeyControl xKey => keys[Key.X]; public KeyControl yKey => keys[Key.Y];
        public KeyControl zKey => keys[Key.Z];
    }

    public class Mouse : InputDevice
    {
        static Mouse instance;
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

    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public string path;
    }

    // Bindings are paths such as "<Keyboard>/tab" or "<Mouse>/leftButton".
    public class InputAction
    {
        readonly List<InputBinding> bindingList = new List<InputBinding>();

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) AddBinding(binding);
        }

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }

        public BindingSyntax AddBinding(string path, string interactions = null, string processors = null, string groups = null)
        {
            bindingList.Add(new InputBinding { path = path });
            return new BindingSyntax(this);
        }

        public void Enable() { enabled = true; }
        public void Disable() { enabled = false; }

        List<InputControl> controls
        {
            get
            {
                var list = new List<InputControl>();
                foreach (InputBinding b in bindingList)
                {
                    InputControl c = StandIn.Devices.FindControl(b.path);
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

        public bool triggered { get { return AnyButton(b => b.wasPressedThisFrame); } }
        public bool IsPressed() { return AnyButton(b => b.isPressed); }

        public struct BindingSyntax
        {
            readonly InputAction action;
            public BindingSyntax(InputAction action) { this.action = action; }
            public BindingSyntax AddBinding(string path) { return action.AddBinding(path); }
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    // Unity's UI input module; here the host sends the pointer events itself.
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
        public static void HoldKey(string controlName, bool down) { Button(controlName).held = down; }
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
                    if (c is ButtonControl b) { b.held = b.pulse = b.down = false; b.downFrame = b.upFrame = int.MinValue; }
                    if (c is Vector2Control v) v.value = Vector2.zero;
                }
        }
    }
}
