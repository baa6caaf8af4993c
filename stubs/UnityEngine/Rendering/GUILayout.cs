// Stand-in for the Unity engine's GUILayout: immediate-mode debug GUI. There is no screen, so the
// calls draw nothing and buttons are never pressed. GUILayoutOption goes with it.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }

        public static void Label(string text, params GUILayoutOption[] options) { }

        public static void Label(Texture image, params GUILayoutOption[] options) { }

        public static void Box(string text, params GUILayoutOption[] options) { }

        public static bool Button(string text, params GUILayoutOption[] options) { return false; }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }

        public static void Space(float pixels) { }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }
}
