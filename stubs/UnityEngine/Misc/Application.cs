// Stand-in for the Unity engine's Application: paths, language and frame-rate settings that a host can set.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_persistentDataPath;
        private static string s_streamingAssetsPath;
        private static string s_dataPath;

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        public static string version { get; set; } = "1.0";

        // Set by Quit(); a host can watch it to stop its frame loop.
        public static bool quitRequested { get; set; }

        // Writable folder for saves. A host can set it; otherwise a temp folder is made on first use.
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null) s_persistentDataPath = MakeTempFolder("persistent");
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get
            {
                if (s_streamingAssetsPath == null) s_streamingAssetsPath = MakeTempFolder("StreamingAssets");
                return s_streamingAssetsPath;
            }
            set { s_streamingAssetsPath = value; }
        }

        public static string dataPath
        {
            get
            {
                if (s_dataPath == null) s_dataPath = MakeTempFolder("Data");
                return s_dataPath;
            }
            set { s_dataPath = value; }
        }

        private static string s_root;

        private static string MakeTempFolder(string name)
        {
            if (s_root == null)
            {
                s_root = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            }
            string path = Path.Combine(s_root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit()
        {
            quitRequested = true;
        }
    }
}
