// Stand-in for the Unity engine (Unity 4 API): Input, Event and Screen. Their state is set by the
// host program or a test (keys, mouse, axes, touches, queued GUI events); the frame loop clears the
// per-frame parts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input keeps held keys apart from keys pressed this frame. SetKey adds a newly held key to
    /// both sets, EndFrame empties the pressed and button-up sets, and Reset clears all input
    /// state. Mouse buttons map onto KeyCode.Mouse0 plus the button number.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
        RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print, SysReq, Break, Menu,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase, int tapCount) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
            this.tapCount = tapCount;
            deltaTime = Time.deltaTime;
        }
        public int fingerId { get; private set; }
        public Vector2 position { get; private set; }
        public Vector2 deltaPosition { get; private set; }
        public float deltaTime { get; private set; }
        public int tapCount { get; private set; }
        public TouchPhase phase { get; private set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        /// <summary>Mouse position in pixels, y up from the bottom of the screen (set by the host).</summary>
        public static Vector3 mousePosition { get; set; }
        public static string compositionString { get; set; } = string.Empty;
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int i) { return s_Touches[i]; }

        internal static Vector2 GuiMousePosition { get { return new Vector2(mousePosition.x, Screen.height - mousePosition.y); } }

        // --- state the host or a test sets (stand-in only) ---
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_Held.Add(key)) s_Down.Add(key);
            else if (!down) s_Held.Remove(key);
        }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }
        public static void SetButtonUp(string name) { s_ButtonsUp.Add(name); }
        public static void SetTouches(params Touch[] touches) { s_Touches = touches; }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_ButtonsUp.Clear();
        }
        internal static void Reset()
        {
            EndFrame();
            s_Held.Clear();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
            compositionString = string.Empty;
        }

        static KeyCode Parse(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        /// <summary>
        /// Names are parsed here as KeyCode member names with case ignored, so "space" works.
        /// Unity's names such as "left shift" or "up" throw in this stub, while Unity accepts them.
        /// </summary>
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetButtonUp(string name) { return s_ButtonsUp.Contains(name); }
        public static float GetAxis(string name)
        {
            float v;
            if (s_Axes.TryGetValue(name, out v)) return v;
            // Unity answers an error for an axis the input settings do not define; the stand-in
            // knows the default axes and these ones only.
            switch (name)
            {
                case "Horizontal": case "Vertical": case "Horizontal2": case "Vertical2":
                case "Mouse X": case "Mouse Y": case "Mouse ScrollWheel": return 0f;
            }
            throw new ArgumentException("Input Axis " + name + " is not setup.");
        }
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
        Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12,
        mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, scrollWheel = 6,
        repaint = 7, layout = 8, used = 12
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public sealed class Event
    {
        static readonly List<Event> s_Queue = new List<Event>();

        public static Event current { get; set; }

        public EventType type;
        /// <summary>GUI space: pixels, y down from the top of the screen.</summary>
        public Vector2 mousePosition;
        public Vector2 delta;
        public int button;
        public int clickCount;
        public KeyCode keyCode;
        public char character;
        public EventModifiers modifiers;

        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool isMouse { get { return type <= EventType.MouseDrag || type == EventType.ScrollWheel; } }

        public void Use() { type = EventType.Used; }

        /// <summary>Queues an input event for the OnGUI calls of the next frame (stand-in only).</summary>
        public static void Enqueue(Event e) { s_Queue.Add(e); }
        internal static List<Event> TakeQueue()
        {
            List<Event> list = new List<Event>(s_Queue);
            s_Queue.Clear();
            return list;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }
        /// <summary>
        /// dpi and currentResolution are fixed values in this stub, and resolutions is a fixed
        /// list. Unity reports the display's own values, with dpi 0 when it cannot tell.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 } };
            }
        }
        public static void SetResolution(int w, int h, bool full)
        {
            // The new size takes effect at once here, while Unity applies a resolution switch only
            // when the current frame has finished.
            width = w;
            height = h;
            fullScreen = full;
        }
    }
}
