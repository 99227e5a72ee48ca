// Play-throughs of the GIF recorder: in a level, G saves the last seconds of play as a GIF; with GIF length 0 it does nothing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using Stubs;
using UnityEngine;

namespace Example
{
    public static partial class Play
    {
        /// <summary>The GIF files the last play-through wrote (path, size read back, frame count), and the GIF panel's texts seen.</summary>
        public static readonly List<(string path, int width, int height, int frames)> GifsWritten = new List<(string, int, int, int)>();
        public static readonly List<string> GifTexts = new List<string>();

        static Moments.Recorder GifRecorder => Engine.Live<Moments.Recorder>()[0];

        static string[] Gifs => Directory.GetFiles(GifRecorder.SaveFolder, "*.gif");

        public static string GifState
        {
            get
            {
                var ui = GameUI.Instance;
                return $"panel {ui.GifUIContainer.activeSelf}, text \"{ui.GifUIText.text.Replace("\n", " ")}\", bar {ui.GifProgressBar.fillAmount:0.00}, " +
                       $"open-folder {ui.OpenFolderButton.activeInHierarchy}, back {ui.GifBackButton.activeInHierarchy}, paused {Pause.Paused}";
            }
        }

        /// <summary>A first start with the GIF length saved in the prefs, into level 1 (intro skipped), then 4 s of play.</summary>
        public static bool IntoLevelWithGif(int seconds)
        {
            bool started = StartLevel(1, ("GIFValue", seconds));
            Engine.RunSeconds(4f);
            Say($"In level {GameUI.CurrentLevel}, GIF length {Pause.GifLength} ({Pause.GIFValue.text}): recorder enabled {GifRecorder.enabled}, screen {Screen.width}x{Screen.height}");
            return started;
        }

        /// <summary>Presses G and follows the GIF panel until the file is written; returns the file (null if none).</summary>
        static string SaveGif()
        {
            var before = Gifs;
            Engine.TapKey(KeyCode.G);
            void Seen(string when)
            {
                Engine.Step();
                GifTexts.Add(GameUI.Instance.GifUIText.text);
                Say(when + GifState);
            }
            Seen("G pressed: ");
            Seen("Next frame: ");
            MomentsHost.WaitForSaves(10000);
            Engine.RunUntil(() => !Record.Instance.IsSaving && GameUI.Instance.OpenFolderButton.activeInHierarchy, 1f);
            Seen("Encoder done: ");
            var path = Gifs.Except(before).SingleOrDefault();
            if (path == null) return null;
            using (var gif = Image.Load(path))
            {
                GifsWritten.Add((path, gif.Width, gif.Height, gif.Frames.Count));
                Say($"Written {path}: {new FileInfo(path).Length} bytes, {gif.Width}x{gif.Height}, {gif.Frames.Count} frames");
            }
            return path;
        }

        static void ClickGifButton(GameObject button)
        {
            UIHost.Click(button);
            Engine.Step();
        }

        /// <summary>With GIF length 3, G writes the last 3 s as a GIF, the panel goes saving, percentage, saved; the open-folder
        /// button opens the save folder, back resumes play, and a second G saves what was recorded since.</summary>
        public static bool RecordGif()
        {
            GifsWritten.Clear();
            GifTexts.Clear();
            if (!IntoLevelWithGif(3)) return false;
            string first = SaveGif();
            ClickGifButton(GameUI.Instance.OpenFolderButton);
            Say("Open folder clicked: opened " + string.Join(", ", Engine.OpenedUrls));
            ClickGifButton(GameUI.Instance.GifBackButton);
            Say("Back clicked: " + GifState);
            Engine.RunSeconds(1f);
            string second = SaveGif();
            Say($"Errors: {Engine.ExceptionCount}");
            return first != null && second != null && Engine.OpenedUrls.Contains("file://" + GifRecorder.SaveFolder) && Engine.ExceptionCount == 0;
        }

        /// <summary>With GIF length 0 the recorder is off and G does nothing.</summary>
        public static bool GifOff()
        {
            GifsWritten.Clear();
            if (!IntoLevelWithGif(0)) return false;
            int files = Gifs.Length;
            Engine.TapKey(KeyCode.G);
            Engine.RunSeconds(0.5f);
            Say($"G pressed: {GifState}; GIF files {files} -> {Gifs.Length}; errors {Engine.ExceptionCount}");
            return !GameUI.Instance.GifUIContainer.activeSelf && Gifs.Length == files && !Pause.Paused && Engine.ExceptionCount == 0;
        }
    }
}
