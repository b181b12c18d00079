// Stand-in for the UnityEngine engine: Application, Debug and the log types, written from src/'s calls.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Set by Quit(); the host's frame loop stops when it sees it.
        public static bool quitRequested;
        public static event Action quitting;

        /// <summary>
        /// Comes from GAME_DATA_PATH, else the Assets folder under the working directory; a built
        /// Unity player points at its own data folder.
        /// </summary>
        public static string dataPath => Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") is { Length: > 0 } p ? p : "Assets");

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
                p = Path.GetFullPath(p);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            quitting?.Invoke();
        }

        /// <summary>
        /// This stub only prints the address, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);

        internal static void Raise(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
    }

    public static class Debug
    {
        static void Write(object message, LogType type, string prefix)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(prefix + text);
            Application.Raise(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }

        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void Log(object message, Object context) => Write(message, LogType.Log, "");
        public static void LogWarning(object message) => Write(message, LogType.Warning, "Warning: ");
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning, "Warning: ");
        public static void LogError(object message) => Write(message, LogType.Error, "Error: ");
        public static void LogError(object message, Object context) => Write(message, LogType.Error, "Error: ");

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }
}
