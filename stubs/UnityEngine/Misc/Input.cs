// Stand-in for the Unity engine's Input: holds key, button, axis and mouse state that a host or test sets.
// Down/Up compare the current state with the state at the last EndFrame(), which the frame loop calls
// once at the end of every frame. The mouse scroll delta is cleared at EndFrame(); axes keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_keysPrev = new HashSet<KeyCode>();
        private static readonly HashSet<string> s_buttons = new HashSet<string>();
        private static readonly HashSet<string> s_buttonsPrev = new HashSet<string>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static Vector2 mouseScrollDelta { get; private set; }

        // Host-facing setters -----------------------------------------------------------------

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_keys.Add(key); else s_keys.Remove(key);
        }

        // Mouse buttons are kept as KeyCode.Mouse0 + button.
        public static void SetMouseButton(int button, bool down)
        {
            SetKey(KeyCode.Mouse0 + button, down);
        }

        // Virtual buttons as named in Unity's input settings, e.g. "Fire1".
        public static void SetButton(string buttonName, bool down)
        {
            if (down) s_buttons.Add(buttonName); else s_buttons.Remove(buttonName);
        }

        // Axes as named in Unity's input settings, e.g. "Horizontal", "Mouse X".
        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetMouseScrollDelta(Vector2 delta)
        {
            mouseScrollDelta = delta;
        }

        // Called by the frame loop after each frame: what is held now becomes the previous frame.
        public static void EndFrame()
        {
            s_keysPrev.Clear();
            s_keysPrev.UnionWith(s_keys);
            s_buttonsPrev.Clear();
            s_buttonsPrev.UnionWith(s_buttons);
            mouseScrollDelta = Vector2.zero;
        }

        // Clears all state, current and previous.
        public static void Reset()
        {
            s_keys.Clear();
            s_keysPrev.Clear();
            s_buttons.Clear();
            s_buttonsPrev.Clear();
            s_axes.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }

        // Queries -----------------------------------------------------------------------------

        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key) && !s_keysPrev.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static bool GetButton(string buttonName) { return s_buttons.Contains(buttonName); }

        public static bool GetButtonDown(string buttonName) { return s_buttons.Contains(buttonName) && !s_buttonsPrev.Contains(buttonName); }

        public static bool GetButtonUp(string buttonName) { return !s_buttons.Contains(buttonName) && s_buttonsPrev.Contains(buttonName); }

        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }
}
