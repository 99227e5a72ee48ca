// Stand-in for UnityEngine.Application, Screen, Resolution, Cursor, CursorMode and QualitySettings (Unity engine player settings): values kept in memory.
using System;
using System.IO;
using Stubs;

namespace UnityEngine
{
    public static class Application
    {
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static bool isPlaying => true;

        // A scene "can be loaded" when the host registered a builder for it.
        public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.IsSceneRegistered(levelName);

        // Nothing is opened: the URL is recorded in Stubs.Engine.OpenedUrls.
        public static void OpenURL(string url) => Engine.OpenedUrls.Add(url);

        /// <summary>
        /// Unity's Quit closes the player; here only Engine.QuitRequested is set, and the running
        /// code carries on.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;

        /// <summary>
        /// Unity points this at the game's data folder; here it is the directory of the running
        /// application, with any trailing separator removed.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                var path = Path.Combine(dataPath, "PersistentData");
                // Unlike Unity's per-user location, this folder lies under dataPath and is created
                // on every read.
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public bool Equals(Resolution other) => width == other.width && height == other.height && refreshRate == other.refreshRate;
        public override bool Equals(object obj) => obj is Resolution r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(width, height, refreshRate);
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        // What a typical desktop monitor reports: ascending, some sizes at two refresh rates.
        static readonly Resolution[] modes =
        {
            R(640, 480, 60), R(800, 600, 60), R(1024, 768, 60), R(1280, 720, 60), R(1280, 720, 144),
            R(1280, 1024, 60), R(1366, 768, 60), R(1600, 900, 60), R(1920, 1080, 60), R(1920, 1080, 144),
            R(2560, 1440, 60),
        };

        static Resolution R(int w, int h, int hz) => new Resolution { width = w, height = h, refreshRate = hz };

        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => R(width, height, 60);

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // These values change at once; Unity applies a resolution change only when the current
            // frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1920, 1080, true);
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        internal static Texture2D texture;
        internal static Vector2 hotspot;
        internal static CursorMode mode;

        // Nothing is drawn: the cursor image is kept.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
            mode = cursorMode;
        }

        internal static void Reset() => SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 3;

        public static string[] names => (string[])levels.Clone();

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) =>
            level = Math.Clamp(index, 0, levels.Length - 1);

        internal static void Reset() => level = 3;
    }
}
