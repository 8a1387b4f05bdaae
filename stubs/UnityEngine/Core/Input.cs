// Stand-in for Unity's Input (engine host, not rebuilt): no device; all up or zero unless a test or the start sets state
// (keys, mouse buttons and pointer, axes, one touch at the pointer, acceleration). A held touch is also mouse button 0
// (simulateMouseWithTouches, Unity's default).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Held state as set by the hooks; the frame view (down/up) is taken at the start of each Engine.Step.
        static readonly HashSet<string> held = new HashSet<string>(), frameHeld = new HashSet<string>(), lastHeld = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mouse, acceleration_, touchAt;
        static string pendingString = "", frameString = "";
        // One finger, at the pointer's position: held as set by SetTouch, its phase taken at the start of each frame.
        static bool touchHeld;
        static Touch[] frameTouches = new Touch[0];

        public static void SetKey(KeyCode key, bool down) => Set("k:" + key, down);
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetButton(string buttonName, bool down) => Set("b:" + buttonName, down);
        public static void SetMousePosition(Vector3 position) => mouse = position;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetTouch(bool down) => touchHeld = down;
        public static void SetAcceleration(Vector3 value) => acceleration_ = value;
        public static void AddInputString(string text) => pendingString += text;
        static void Set(string id, bool down) { if (down) held.Add(id); else held.Remove(id); }

        internal static void NewFrame()
        {
            lastHeld.Clear(); lastHeld.UnionWith(frameHeld);
            frameHeld.Clear(); frameHeld.UnionWith(held);
            if (touchHeld) frameHeld.Add("k:" + KeyCode.Mouse0);
            frameString = pendingString; pendingString = "";
            bool touching = frameTouches.Length == 1 && frameTouches[0].phase != TouchPhase.Ended;
            TouchPhase phase = !touchHeld ? TouchPhase.Ended : !touching ? TouchPhase.Began : mouse != touchAt ? TouchPhase.Moved : TouchPhase.Stationary;
            frameTouches = touchHeld || touching ? new[] { new Touch { phase = phase } } : new Touch[0];
            touchAt = mouse;
        }
        internal static void Reset()
        {
            held.Clear(); frameHeld.Clear(); lastHeld.Clear(); axes.Clear(); mouse = acceleration_ = touchAt = Vector3.zero; pendingString = frameString = "";
            touchHeld = false; frameTouches = new Touch[0];
        }

        static bool Now(string id) => frameHeld.Contains(id);
        static bool Down(string id) => frameHeld.Contains(id) && !lastHeld.Contains(id);
        static bool Up(string id) => !frameHeld.Contains(id) && lastHeld.Contains(id);
        static string Key(string name)
        {
            string n = name.Replace(" ", "").ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0])) return "k:Alpha" + n;
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return "k:Keypad" + n[1];
            if (n == "enter") n = "return";
            return Enum.TryParse(n, true, out KeyCode k) ? "k:" + k : "k:?" + name;
        }

        public static bool GetKey(KeyCode key) => Now("k:" + key);
        public static bool GetKeyDown(KeyCode key) => Down("k:" + key);
        public static bool GetKeyUp(KeyCode key) => Up("k:" + key);
        public static bool GetKey(string name) => Now(Key(name));
        public static bool GetKeyDown(string name) => Down(Key(name));
        public static bool GetKeyUp(string name) => Up(Key(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool GetButton(string buttonName) => Now("b:" + buttonName);
        public static bool GetButtonDown(string buttonName) => Down("b:" + buttonName);
        public static bool GetButtonUp(string buttonName) => Up("b:" + buttonName);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));
        public static bool anyKey => frameHeld.Count > 0;
        public static bool anyKeyDown => frameHeld.Any(k => !lastHeld.Contains(k));
        public static string inputString => frameString;
        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta => new Vector2(0f, GetAxis("Mouse ScrollWheel"));
        public static int touchCount => frameTouches.Length;
        public static Touch[] touches => (Touch[])frameTouches.Clone();
        public static Touch GetTouch(int index) => frameTouches[index];
        public static Vector3 acceleration => acceleration_;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool mousePresent => true;
    }
}
