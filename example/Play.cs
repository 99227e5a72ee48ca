// The start program's play-throughs: the keys and buttons a player presses, run on the stand-in engine; shared with the tests.
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine.SceneManagement;

namespace Example
{
    public static partial class Play
    {
        /// <summary>The play-throughs the start program runs, in order.</summary>
        public static readonly List<Func<bool>> Runs = new List<Func<bool>> { BootToMainMenu };

        /// <summary>Where the play-throughs print; the tests leave it silent.</summary>
        public static Action<string> Output = _ => { };

        static void Say(string text) => Output(text);

        /// <summary>
        /// A fresh engine with the game's scenes registered, and the first scene loaded. A new start also clears
        /// what a new process of the game would not hold yet: the prefs read from the file, and the level statics.
        /// </summary>
        public static void Boot(string scene = "SplashScreen")
        {
            Engine.Reset();
            Engine.SetField(typeof(PunkPlayerPrefs), "_hasLoaded", false);
            Engine.GetField<System.Collections.IDictionary>(typeof(PunkPlayerPrefs), "Loaded").Clear();
            GameUI.LevelProgress = 1;
            GameUI.CurrentLevel = 1;
            Engine.EchoLogs = false;
            Scenes.Register();
            SceneManager.LoadScene(scene);
        }

        /// <summary>Starts the game and waits out the splash until the main menu is shown.</summary>
        public static bool BootToMainMenu()
        {
            Boot();
            Engine.Step();
            Say("Splash screen loaded: " + string.Join(", ", Engine.LoadedScenes));
            bool done = Engine.RunUntil(() => global::SplashScreen.SplashCompleted && !Engine.LoadedScenes.Contains("SplashScreen"), 30f);
            Say($"Splash completed after {UnityEngine.Time.time:0.0} s: {done}; scenes now: {string.Join(", ", Engine.LoadedScenes)}");
            Say($"SeenSplash saved: {PunkPlayerPrefs.GetInt("SeenSplash", 0)}; bundles initialised: {BundleManager.Initialised}");
            bool menu = GameUI.Instance != null && GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.MainMenu && MainMenuVisible;
            Say($"Main menu reached: {menu} (menu {GameUI.Instance?.CurrentMenuDisplay}, level {GameUI.CurrentLevel}, progress {GameUI.LevelProgress}); errors: {Engine.ExceptionCount}");
            return done && menu;
        }

        public static bool MainMenuVisible
        {
            get
            {
                var menu = Engine.Live<MainMenuUI>();
                return menu.Count > 0 && menu[0].gameObject.activeInHierarchy;
            }
        }
    }
}
