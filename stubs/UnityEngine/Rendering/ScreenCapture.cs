// Stand-in for the Unity engine's ScreenCapture: there is no rendered screen, so a screenshot
// request writes no file.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { }

        public static void CaptureScreenshot(string filename, int superSize) { }
    }
}
