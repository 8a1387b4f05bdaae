// Stand-in for Unity's Input (engine host, not rebuilt): no device; all up or zero unless a test or the start sets state.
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
        static Vector3 mouse;
        static string pendingString = "", frameString = "";

        public static void SetKey(KeyCode key, bool down) => Set("k:" + key, down);
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetButton(string buttonName, bool down) => Set("b:" + buttonName, down);
        public static void SetMousePosition(Vector3 position) => mouse = position;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void AddInputString(string text) => pendingString += text;
        static void Set(string id, bool down) { if (down) held.Add(id); else held.Remove(id); }

        internal static void NewFrame()
        {
            lastHeld.Clear(); lastHeld.UnionWith(frameHeld);
            frameHeld.Clear(); frameHeld.UnionWith(held);
            frameString = pendingString; pendingString = "";
        }
        internal static void Reset() { held.Clear(); frameHeld.Clear(); lastHeld.Clear(); axes.Clear(); mouse = Vector3.zero; pendingString = frameString = ""; }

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
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 acceleration => Vector3.zero;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool mousePresent => true;
    }
}
