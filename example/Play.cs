// The start program's play-throughs: the keys and buttons a player presses, run on the stand-in engine; shared with the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine.SceneManagement;

namespace Example
{
    public static partial class Play
    {
        /// <summary>The play-throughs the start program runs, in order.</summary>
        public static readonly List<Func<bool>> Runs = new List<Func<bool>> { BootToMainMenu, SkipSplash, SkipSplashWhileLoading, ChooseLevel, BrowseGallery, IntroCinematic, Achievements,
            AudioSounds, MusicLayers, MusicOnDeath, UIAndImpactSounds,
            PauseMenu, Settings, KeyboardLayouts, ControllerGlyphs, Languages,
            LevelStart, SpecialLevels, LoseAndReplay, StraightIntoLevel,
            RecordGif, GifOff, CleanUpAndWin, ValuablesLost, NextLevelThenMenu,
            ThiefRound, ThiefChase, ThiefEscape, ThiefTraps,
            PlayerRound, PlayerDeath, HackMode, KitchenTraps, BathroomTraps, MoreTraps, KnifeAndSoap, VaseAndBench,
            PoolReuse, CameraFollow, CameraCleaningLook, VacuumCam, RobotLooks, ThiefLooks, HouseLooks, MenuLooks };

        /// <summary>The game's static state as a new process of the game starts with it.</summary>
        static readonly (Type, string, object)[] NewProcessStatics =
        {
            (typeof(PunkPlayerPrefs), "_hasLoaded", false),
            (typeof(BundleManager), "<Initialised>k__BackingField", false),
            (typeof(GameUI), "LevelProgress", 1),
            (typeof(GameUI), "CurrentLevel", 1),
            (typeof(Selnevex.ZManager), "_pool", null),
            (typeof(Selnevex.ZPoolManager), "Instance", null),
            (typeof(GameSystem), "SpawnKnivesOnKill", false),
            (typeof(FollowCamera), "playerDead", false),
            (typeof(AchievementManager), "_instance", null),
            (typeof(AchievementManager), "_trackAchievements", true),
            (typeof(SetupAchievements), "_achievementListSet", false),
        };

        /// <summary>Where the play-throughs print; the tests leave it silent.</summary>
        public static Action<string> Output = _ => { };

        static void Say(string text) => Output(text);

        /// <summary>
        /// A fresh engine with the game's scenes registered, and the first scene loaded. A new start also clears
        /// what a new process of the game would not hold yet: the prefs read from the file, and the level statics.
        /// </summary>
        public static void Boot(string scene = "SplashScreen", bool firstStart = false)
        {
            Engine.Reset();
            if (firstStart) System.IO.File.Delete("punkplayerprefs.dat");
            Engine.GetField<System.Collections.IDictionary>(typeof(PunkPlayerPrefs), "Loaded").Clear();
            foreach (var (type, field, value) in NewProcessStatics) Engine.SetField(type, field, value);
            NPCManager.Reset();
            NPCManager.ThiefThreat.Clear();
            Engine.EchoLogs = false;
            Scenes.Register();
            SceneManager.LoadScene(scene);
            Engine.Step();
        }

        /// <summary>Starts the game and waits out the splash until the main menu is shown.</summary>
        public static bool BootToMainMenu()
        {
            Boot(firstStart: true);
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
    

        /// <summary>A key pressed during the splash skips the rest of it.</summary>
        public static bool SkipSplash()
        {
            Boot(firstStart: true);
            Engine.RunSeconds(1f);
            return SkipSplashNow();
        }

        /// <summary>A key pressed as the loading icon starts to fade in, while the splash's own load of the UI scene is under way, skips it too.</summary>
        public static bool SkipSplashWhileLoading()
        {
            Boot(firstStart: true);
            var icon = Engine.GetField<UnityEngine.UI.Image>(Engine.Live<global::SplashScreen>()[0], "_loadingIcon");
            Engine.RunUntil(() => icon.color.a < 1f, 5f);
            return SkipSplashNow();
        }

        static bool SkipSplashNow()
        {
            Engine.TapKey(UnityEngine.KeyCode.Space);
            Engine.Step();
            Engine.Step();
            Say($"Key pressed at {UnityEngine.Time.time:0.0} s: splash completed {(global::SplashScreen.SplashCompleted)}, SeenSplash {PunkPlayerPrefs.GetInt("SeenSplash", 0)}");
            bool menu = Engine.RunUntil(() => MainMenuVisible, 5f);
            Say($"Main menu shown: {menu}; scenes: {string.Join(", ", Engine.LoadedScenes)}; errors: {Engine.ExceptionCount}");
            bool started = ClickMenu("_startButton") && Engine.RunUntil(() => GameUI.Instance.CurrentMenuDisplay != GameUI.MenuDisplay.MainMenu, 1f);
            Say($"Start clicked: menu {GameUI.Instance.CurrentMenuDisplay}; UI scenes {Engine.LoadedScenes.Count(s => s == "UI")}; errors: {Engine.ExceptionCount}");
            return global::SplashScreen.SplashCompleted && menu && started;
        }

        static MainMenuUI Menu => Engine.Live<MainMenuUI>()[0];

        /// <summary>Clicks a button of the main menu, found by its serialized field.</summary>
        public static bool ClickMenu(string button)
        {
            bool clicked = UIHost.Click(Engine.GetField<UnityEngine.UI.Button>(Menu, button).gameObject);
            Engine.Step();
            return clicked;
        }

        public static string MenuLevelLabel => Engine.GetField<UnityEngine.UI.Text>(Menu, "_levelLabel").text;

        /// <summary>With three levels reached, the level select steps between 1 and 3 and Start loads the chosen one.</summary>
        public static bool ChooseLevel()
        {
            Boot(firstStart: true);
            PunkPlayerPrefs.SetInt("LevelProgress", 3);
            PunkPlayerPrefs.Save();
            Boot();
            if (!Engine.RunUntil(() => global::SplashScreen.SplashCompleted, 30f)) return false;
            Say($"Progress loaded: {GameUI.LevelProgress}; continue shown: {Engine.GetField<UnityEngine.UI.Button>(Menu, "_continueButton").gameObject.activeSelf}; label: {MenuLevelLabel.Replace("\n", " / ")}");
            for (int i = 0; i < 4; i++) ClickMenu("_nextLevelButton");
            Say("After four clicks on next: " + MenuLevelLabel.Replace("\n", " / "));
            ClickMenu("_previousLevelButton");
            Say("After one click on previous: " + MenuLevelLabel.Replace("\n", " / "));
            ClickMenu("_startButton");
            Say($"Start pressed: level {GameUI.CurrentLevel}, menu {GameUI.Instance.CurrentMenuDisplay}");
            bool loaded = Engine.RunUntil(() => Engine.LoadedScenes.Contains("MainLevel"), 5f);
            Say($"MainLevel loaded: {loaded}; scenes: {string.Join(", ", Engine.LoadedScenes)}; errors: {Engine.ExceptionCount}");
            return loaded && GameUI.CurrentLevel == 2;
        }

        public static GalleryUI Gallery => Engine.Live<GalleryUI>()[0];

        public static string GalleryCounter => Engine.GetField<UnityEngine.UI.Text>(Gallery, "_galleryCounterText").text;

        /// <summary>The gallery stays shut until it is unlocked, then pages with the tab actions and the stick.</summary>
        public static bool BrowseGallery()
        {
            if (!BootToMainMenu()) return false;
            bool lockedClick = ClickMenu("_galleryButton");
            Say($"Gallery locked: button clickable {lockedClick}, gallery open {Gallery.gameObject.activeSelf}");
            PunkPlayerPrefs.SetInt("GalleryUnlocked", 1);
            MainMenuUI.InitMainMenuStatic();
            ClickMenu("_galleryButton");
            Say($"Gallery unlocked and opened: {Gallery.gameObject.activeSelf}, showing {GalleryCounter}");
            RewiredInput.TapButton("TabRight");
            Engine.Step();
            RewiredInput.TapButton("Right");
            Engine.Step();
            Say("After TabRight and Right: " + GalleryCounter);
            RewiredInput.SetAxis("UIHorizontal", -1f);
            Engine.RunSeconds(0.5f);
            RewiredInput.SetAxis("UIHorizontal", 0f);
            Engine.Step();
            RewiredInput.TapButton("TabLeft");
            Engine.Step();
            Say("After holding the stick left, then TabLeft: " + GalleryCounter);
            RewiredInput.TapButton("Cancel");
            Engine.Step();
            Engine.Step();
            Say($"Cancel closes it: open {Gallery.gameObject.activeSelf}; errors {Engine.ExceptionCount}");
            return !lockedClick && !Gallery.gameObject.activeSelf;
        }

        /// <summary>Level 1 opens with the intro video; holding Cancel skips it and the level loads.</summary>
        public static bool IntroCinematic()
        {
            if (!BootToMainMenu()) return false;
            ClickMenu("_startButton");
            Engine.RunSeconds(1f);
            var video = Engine.Live<UnityEngine.Video.VideoPlayer>()[0];
            Say($"Start pressed on level {GameUI.CurrentLevel}: menu {GameUI.Instance.CurrentMenuDisplay}, video playing {video.isPlaying} ({video.url})");
            RewiredInput.SetButton("Cancel", true);
            Engine.Step();
            Engine.Step();
            RewiredInput.SetButton("Cancel", false);
            Say($"Cancel held: video playing {video.isPlaying}, menu {GameUI.Instance.CurrentMenuDisplay}");
            bool loaded = Engine.RunUntil(() => Engine.LoadedScenes.Contains("MainLevel"), 5f);
            Say($"MainLevel loaded after {UnityEngine.Time.time:0.0} s: {loaded}; errors: {Engine.ExceptionCount}");
            return loaded;
        }
    

        /// <summary>
        /// Starts a level as a player does: the progress file (with any other saved values given) lets the level be
        /// chosen, and the menu's level select starts at the furthest level reached; Start loads it (level 1 through
        /// its intro video, skipped with Cancel).
        /// </summary>
        public static bool StartLevel(int level, params (string key, int value)[] saved)
        {
            Boot(firstStart: true);
            if (level > 1 || saved.Length > 0)
            {
                foreach (var (key, value) in saved) PunkPlayerPrefs.SetInt(key, value);
                if (level > 1) PunkPlayerPrefs.SetInt("LevelProgress", level);
                PunkPlayerPrefs.Save();
                Boot();
            }
            if (!Engine.RunUntil(() => MainMenuVisible && global::SplashScreen.SplashCompleted, 30f)) return false;
            ClickMenu("_startButton");
            if (level == 1)
            {
                Engine.RunSeconds(1f);
                RewiredInput.SetButton("Cancel", true);
                Engine.Step();
                RewiredInput.SetButton("Cancel", false);
            }
            return Engine.RunUntil(() => GameSystem.Instance != null && Engine.LoadedScenes.Contains("Patrols"), 5f);
        }

        static string SceneList => string.Join(", ", Engine.LoadedScenes);

        /// <summary>A level loads behind the loading screen, the rooms register, the windows break, the thieves come and
        /// leave mud prints as they walk.</summary>
        public static bool LevelStart() => LevelStart(2);

        public static bool LevelStart(int level)
        {
            if (!StartLevel(level)) return false;
            var game = GameSystem.Instance;
            float start = UnityEngine.Time.time;
            Engine.Step();
            Say($"Level {GameUI.CurrentLevel} loaded: scenes {SceneList}; menu {GameUI.Instance.CurrentMenuDisplay}; rooms on the thieves' routes {NPCManager.routes.Count}, valuables {game.ValuablesInitial}, thieves to come {game.MinEnemies}");
            Say($"Knives container active: {game.BonusKnivesContainer.activeSelf}");
            int breaks = 0;
            Engine.RunUntil(() => (breaks = AudioHost.Played.Count(p => p.clip.StartsWith("BreakIn"))) > 0, 6f);
            Say($"At {UnityEngine.Time.time - start:0.0} s the first window is broken into (break-in sounds {breaks})");
            bool spawned = Engine.RunUntil(() => game.InitialThieves == game.MinEnemies, 25f);
            Say($"Thieves spawned: {game.InitialThieves} of {game.MinEnemies} (live {NPCManager.liveNPCs.Count}); errors {Engine.ExceptionCount}");
            foreach (var thief in NPCManager.liveNPCs)
                Say($"  {thief.name} at {thief.transform.position}: scale {thief.transform.localScale.x:0.0}, visible {thief.Rend.enabled}, health {thief.Health}, speed {thief.Agent.speed:0.0}");
            Engine.RunSeconds(5f);
            int prints = Engine.Live<ThiefEvents>().Sum(e => e.mudSpawned);
            Say($"5 s of frames later the thieves' footsteps left {prints} mud prints; dirt {game.DirtAmt}");
            return spawned && prints > 0 && Engine.ExceptionCount == 0;
        }

        /// <summary>The special levels: 7 brings the knives, 8 invisible thieves, 9 small fast ones.</summary>
        public static bool SpecialLevels() => LevelStart(7) & LevelStart(8) & LevelStart(9);
    

        /// <summary>Clicks a button of the game-over screen: 0 next level, 1 replay, 2 main menu.</summary>
        public static bool ClickGameOver(int button)
        {
            bool clicked = UIHost.Click(Engine.GetField<UnityEngine.UI.Button[]>(EndScreen, "_buttons")[button].gameObject);
            Engine.Step();
            return clicked;
        }

        static string PoolKeys => $"parked {PoolParking.childCount} under {Engine.GetField<LimitedPoolGroup<UnityEngine.Transform>>(typeof(PoolController), "GenericPools").Pools.Keys.Count(k => k != null)} prefabs";

        /// <summary>Left alone, the thieves take every valuable; the game-over screen's Replay reloads the level anew, and
        /// its effects come from the pools the first round filled.</summary>
        public static bool LoseAndReplay()
        {
            if (!StartLevel(2)) return false;
            float start = UnityEngine.Time.time;
            bool over = Engine.RunUntil(() => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver, 300f);
            Say($"Round over at {UnityEngine.Time.time - start:0} s: {over}; valuables taken {GameSystem.Instance.ValuablesTaken} of {GameSystem.Instance.ValuablesInitial}; next level offered {Engine.GetField<UnityEngine.GameObject>(EndScreen, "_nextLevelButton").activeSelf}");
            var oldSystem = GameSystem.Instance;
            bool shown = GameOverButtonsReady();
            Say($"Score shown, buttons ready: {shown}; {ScreenText("_winText")}, rank {ScreenText("_rankText")}");
            var parked = PoolParking.Cast<UnityEngine.Transform>().ToList();
            ClickGameOver(1);
            Say($"Replay clicked: menu {GameUI.Instance.CurrentMenuDisplay}; live thieves {NPCManager.liveNPCs.Count}, routes {NPCManager.routes.Count}; {PoolKeys}");
            bool reloaded = Engine.RunUntil(() => GameSystem.Instance != oldSystem && GameSystem.Instance != null && Engine.LoadedScenes.Contains("Patrols"), 5f);
            Engine.Step();
            Say($"Level {GameUI.CurrentLevel} reloaded: {reloaded}; scenes {SceneList}; valuables {GameSystem.Instance.ValuablesInitial}, taken {GameSystem.Instance.ValuablesTaken}, routes {NPCManager.routes.Count}; errors {Engine.ExceptionCount}");
            UnityEngine.Transform breakIn = null;
            Engine.RunUntil(() => (breakIn = PoolController.ActiveBitsParent.Cast<UnityEngine.Transform>().FirstOrDefault(t => t.name.StartsWith("BreakInFX"))) != null, 10f);
            bool reused = breakIn != null && parked.Contains(breakIn);
            Say($"A window broken into in the replayed level: its BreakInFX one parked before the replay {reused}, playing {breakIn?.GetComponent<UnityEngine.ParticleSystem>().isPlaying}; {PoolKeys}");
            return over && reloaded && reused && Engine.ExceptionCount == 0;
        }
    

        /// <summary>
        /// Started straight into the level scene, GameSystem brings in the patrols and the UI scene itself. Those load
        /// on the next frame, after the level's Start calls have looked for the UI and not found it, so this start
        /// reports errors, as the game does.
        /// </summary>
        public static bool StraightIntoLevel()
        {
            Boot("MainLevel", firstStart: true);
            Engine.Step();
            Say($"Started in MainLevel: scenes {SceneList}; GameUI there {GameUI.Instance != null}; errors {Engine.ExceptionCount}");
            return Engine.LoadedScenes.Contains("UI") && Engine.LoadedScenes.Contains("Patrols") && GameUI.Instance != null;
        }
    

        /// <summary>Waits until the game-over screen's buttons can be clicked (the score lines revealed).</summary>
        static bool GameOverButtonsReady()
        {
            var replay = Engine.GetField<UnityEngine.UI.Button[]>(EndScreen, "_buttons")[1];
            return Engine.RunUntil(() => replay.interactable && replay.gameObject.activeInHierarchy, 20f);
        }

        /// <summary>After a won round, Next level loads the following level; after a lost one, Main menu returns to the menu.</summary>
        public static bool NextLevelThenMenu()
        {
            if (!CleanUpAndWin() || !GameOverButtonsReady()) return false;
            var oldSystem = GameSystem.Instance;
            ClickGameOver(0);
            bool next = Engine.RunUntil(() => GameSystem.Instance != oldSystem && GameSystem.Instance != null && Engine.LoadedScenes.Contains("Patrols"), 5f);
            Engine.Step();
            Say($"Next level clicked: level {GameUI.CurrentLevel} loaded {next}; menu {GameUI.Instance.CurrentMenuDisplay}; live thieves {NPCManager.liveNPCs.Count}, routes {NPCManager.routes.Count}, valuables {GameSystem.Instance.ValuablesInitial}");
            bool over = Engine.RunUntil(() => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver, 300f);
            Say($"Level {GameUI.CurrentLevel} lost: {over}; {ScreenText("_winText")}");
            GameOverButtonsReady();
            ClickGameOver(2);
            bool menu = Engine.RunUntil(() => MainMenuVisible && !Engine.LoadedScenes.Contains("MainLevel"), 5f);
            Say($"Main menu clicked: menu shown {menu}; scenes {SceneList}; live thieves {NPCManager.liveNPCs.Count}, routes {NPCManager.routes.Count}; level select {MenuLevelLabel.Replace("\n", " / ")}; errors {Engine.ExceptionCount}");
            ClickMenu("_previousLevelButton");
            Say($"Previous level, the one won with {PunkPlayerPrefs.GetInt("BestRank_Level1", 0)}: level select {MenuLevelLabel.Replace("\n", " / ")}");
            return next && over && menu && GameUI.CurrentLevel == 2 && MenuLevelLabel == "Level 1" && Engine.ExceptionCount == 0;
        }
    }
}
