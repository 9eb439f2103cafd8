// Stand-in for UnityEngine.Application, Screen and SystemInfo: paths, quit and platform as the host sets them.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataFolder;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);

        // The game's assets: the repo's Assets folder, found from the working folder or the program's.
        public static string dataPath { get; set; } = FindAssets();

        // Where PlayerPrefs and saves live; the host names it.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataFolder ??= Path.Combine(Path.GetTempPath(), "unity-stand-in")); return dataFolder; }
            set { dataFolder = value; PlayerPrefs.Reload(); }
        }

        public static bool isPlaying => true;

        // Set by Quit; the host then runs OnApplicationQuit and ends.
        public static bool quitRequested { get; private set; }

        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        internal static void ResetQuit() => quitRequested = false;

        private static string FindAssets()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.sln")) && Directory.Exists(Path.Combine(d.FullName, "Assets")))
                        return Path.Combine(d.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class SystemInfo
    {
        // The platform the player was built for, set by the host.
        public static string operatingSystem { get; set; } = "Windows 11  (10.0.22631) 64bit";
    }
}
