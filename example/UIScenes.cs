// The start program's front-end scenes, built in code: "SplashScreen" (logos, bundles) and "UI" (menus, HUD, audio, input).
using Rewired.Demos;
using Rewired.Integration.UnityUI;
using Rewired.UI.ControlMapper;
using Selnevex;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;
using static Example.SceneKit;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the splash scene: a canvas object carrying the SplashScreen component with its
        /// empty UI references filled, plus a BundleManager. The global:: prefix is needed because,
        /// inside Scenes, the bare name SplashScreen would bind to this method rather than to the
        /// component type.
        /// </summary>
        public static void SplashScreen()
        {
            var canvas = Obj("SplashCanvas");
            var splash = Add<global::SplashScreen>(canvas);
            // Fill creates two objects each for the two named arrays and one for any other empty
            // array or reference; Make strips the leading underscore, so "_humbleLogo" plus index
            // 0 becomes a child named "humbleLogo0".
            Fill(splash, ("_humbleLogo", 2), ("_teamPhoto", 2));

            var bundles = Add<BundleManager>(Obj("BundleManager"));
            Set(bundles, "_assetBundlesDisabled", false);
        }

        public static void UI()
        {
            // Set writes the field by name, so the string must match the component's field
            // exactly.
            Set(Add<SetupAchievements>(Obj("SetupAchievements")), "_achievements", AchievementAssets.List());

            var config = Asset<ZConfig>("ZConfig");
            // ZSetup holds the same config instance, so the DefaultMixerGroup assigned two lines
            // later still reaches it.
            Set(Add<ZSetup>(Obj("ZSetup")), "Config", config);

            var mixer = AudioHost.Mixer("MainMixer", ("MasterVolume", 0f), ("MusicVolume", 0f), ("Hiding", 22000f));
            config.DefaultMixerGroup = AudioHost.Group(mixer, "Master");

            var music = Add<MusicManager>(Obj("MusicManager"));
            music.CleaningEnding = Sounds.Music("CleaningEnding", 4f);
            // The ending cue is changed after Sounds.Music builds it, so the setting applies only
            // to this one song.
            music.CleaningEnding.AudioSettings.Loop = false;
            music.DeathSting = Sounds.Sound("DeathSting", 2f);
            music.ChargeSting = Sounds.Sound("ChargeSting", 1f);
            music.MenuSong = Sounds.Music("MenuSong");
            music.WinSong = Sounds.Music("WinSong");
            music.GameplaySong = Sounds.Music("GameplaySong", 60f, ZSyncType.Bar);
            music.RoomboSong = Sounds.Music("RoomboSong", 60f, ZSyncType.Match);
            music.CleanUpSong = Sounds.Music("CleanUpSong");
            music.ChaseSong = Sounds.Music("ChaseSong", 60f, ZSyncType.Match);
            music.baseSnap = AudioHost.Snapshot(mixer, "Base");
            music.KillSnap = AudioHost.Snapshot(mixer, "Kill");

            // The whole front end hangs under GameUI, which keeps itself across level loads; its object comes
            // last so that the menus it reaches in its Awake are awake before it.
            var root = Obj("Canvas");
            // The scaler is kept so the pause menu can be handed it as _canvasScaler further down.
            var scaler = Add<CanvasScaler>(root);

            var events = Obj("EventSystem", root.transform);
            Add<EventSystem>(events);
            // The input module and the PlayerMouse object are kept so GameUI can be given them as
            // _inputModule and _playerMouse at the end.
            var inputModule = Add<RewiredStandaloneInputModule>(events);
            Add<UIPointer>(Obj("UIPointer", root.transform));
            var playerMouse = Obj("PlayerMouse", root.transform);

            var emotes = Add<ControllerEmoteLookup>(Obj("ControllerEmoteLookup", root.transform));
            foreach (var button in new[] { "ActionBottom1", "ActionBottom2", "ActionTop1", "ActionTop2", "LeftShoulder1", "LeftShoulder2", "RightShoulder1", "RightShoulder2", "Center1", "Center2", "LeftStickButton" })
                Set(emotes, button, Many(4, i => RenderHost.Sprite(button + "_" + (ControllerEmoteLookup.ControllerType)i)));
            emotes.LeftStick = RenderHost.Sprite("LeftStick");

            var mainMenu = Add<MainMenuUI>(Obj("MainMenu", root.transform));
            var gallery = Add<GalleryUI>(Obj("Gallery", root.transform));
            // The pictures are numbered from 1, so i = 0 gives "Picture1" and i = 4 gives
            // "Picture5".
            Set(gallery, "_gallerySprites", Many(5, i => RenderHost.Sprite("Picture" + (i + 1))));
            Fill(gallery);
            Set(mainMenu, "_gallery", gallery);
            // Fill must run before the loop below, which styles only the buttons that already sit
            // under the main menu.
            Fill(mainMenu);
            var hover = Sounds.Sound("UIHover", 0.2f);
            var click = Sounds.Sound("UIClick", 0.2f);
            // Passing true also finds buttons on inactive children. Every button shares the one
            // hover and one click sound, and each gets its own caption that turns yellow when
            // selected.
            foreach (var button in mainMenu.GetComponentsInChildren<Button>(true))
            {
                var caption = Label("Label", button.transform);
                var sounds = Add<UIAudio>(button.gameObject);
                sounds.EnterSound = hover;
                sounds.ClickSound = click;
                var recolour = Add<ChangeColorOnSelect>(button.gameObject);
                recolour.Targets = new MaskableGraphic[] { caption };
                recolour.NewColor = Color.yellow;
            }
            // The controls hint under the main menu: each label shows its key and action.
            foreach (var (key, action) in new[] { ("Space", "Honk"), ("Shift", "Sprint") })
            {
                // Fill runs first so the label's text objects exist before Key and ControlText are
                // set; the objects are named "HonkControl" and "SprintControl".
                var control = Fill(Add<ControlLabel>(Obj(action + "Control", mainMenu.transform)));
                control.Key = key;
                control.ControlText = action;
            }

            var pause = Add<PauseMenuUI>(Obj("PauseMenu", root.transform));
            pause.MainMenuRef = mainMenu;
            pause.Mixer = mixer;
            pause.Mapper = Add<ControlMapper>(Obj("ControlMapper", root.transform));
            // The settings list holds a single resolution item.
            pause.SettingsItems = new[] { Add<SettingsItem>(Obj("ResolutionItem", pause.transform)) };
            Set(pause, "_canvasScaler", scaler);
            // The pause page's and the settings page's buttons, with the clicks the scene wires to the menu.
            pause.PauseMenuContainer = Obj("PauseMenuContainer", pause.transform);
            pause.SettingsContainer = Obj("SettingsContainer", pause.transform);
            // The GameObject is returned, not the Button, because the menu fields take
            // GameObjects. Only some callers keep it; the rest just wire the click.
            GameObject On(GameObject page, string name, UnityEngine.Events.UnityAction click)
            {
                var button = Button(name, page.transform);
                button.onClick.AddListener(click);
                return button.gameObject;
            }
            pause.ResumeButton = On(pause.PauseMenuContainer, "Resume", pause.Resume);
            pause.SettingsButton = On(pause.PauseMenuContainer, "Settings", pause.Settings);
            On(pause.PauseMenuContainer, "Replay", pause.ButtonReplay);
            On(pause.PauseMenuContainer, "ReturnToMenu", pause.ButtonReturnToMenu);
            On(pause.PauseMenuContainer, "Merch", pause.Merch);
            // Each setting has its left (-) button, "<setting>Left", and its right (+) button under the setting's name.
            GameObject Setting(string name, System.Action<int> step)
            {
                On(pause.SettingsContainer, name + "Left", () => step(-1));
                return On(pause.SettingsContainer, name, () => step(1));
            }
            pause.FirstSettingsItem = Setting("Resolution", pause.IncrementResolution);
            Setting("Fullscreen", pause.IncrementFullscreen);
            Setting("Quality", pause.IncrementQuality);
            Setting("GIF", pause.IncrementGIFValue);
            // Volume steps are scaled by 0.1, so the left GlobalVolume button calls
            // IncrementGlobalVolume(-0.1f).
            Setting("GlobalVolume", i => pause.IncrementGlobalVolume(i * 0.1f));
            Setting("MusicVolume", i => pause.IncrementMusicVolume(i * 0.1f));
            Setting("Controls", pause.IncrementControls);
            Setting("Language", pause.IncrementLanguage);
            On(pause.SettingsContainer, "Reset", pause.ResetSettings);
            On(pause.SettingsContainer, "Close", pause.CloseSettings);
            pause.CustomMapperButton = On(pause.SettingsContainer, "CustomMapper", pause.OpenMapper);
            // Done closes the mapper with Close(true) first, then lets the pause menu run
            // CloseMapper.
            On(pause.Mapper.gameObject, "Done", () => { pause.Mapper.Close(true); pause.CloseMapper(); });
            // Controller glyphs: the settings page's back button, and the HUD's sprint prompt.
            ControllerEmote Glyph(Transform parent, ControllerEmoteLookup.ControllerButton button, string action)
            {
                var glyph = Add<ControllerEmote>(Obj(action + "Glyph", parent));
                glyph.Button = button;
                glyph.ActionName = action;
                glyph.ControllerIcon = Picture("Icon", glyph.transform);
                glyph.KeyboardEmote = Obj("Key", glyph.transform);
                // The keyboard text label sits inside the Key object. Set returns the glyph
                // itself, so this one line both stores the override and gives the result.
                return Set(glyph, "_keyboardTextOverride", Label("KeyText", glyph.KeyboardEmote.transform));
            }
            Glyph(pause.SettingsContainer.transform, ControllerEmoteLookup.ControllerButton.ActionBottom2, "Cancel");
            // Fill runs after all explicit assignments. It skips any reference or non-empty array
            // already set, so the containers and buttons wired above are kept and only the rest
            // get new objects.
            Fill(pause);

            var inGame = Add<InGameUI>(Obj("InGameUI", root.transform));
            // The HUD arrays get 3 health icons, 6 loot icons, and 4 prompt sets and labels. Any
            // other array gets one element.
            Fill(inGame, ("_healthIcons", 3), ("_lootIcons", 6), ("_promptSets", 4), ("_promptLabels", 4));
            Set(inGame, "_lootSafeSprite", RenderHost.Sprite("LootSafe"));
            Set(inGame, "_lootCarriedSprite", RenderHost.Sprite("LootCarried"));
            Set(inGame, "_lootTakenSprite", RenderHost.Sprite("LootTaken"));
            // This relies on the Fill above having given _sprintLabel an object; the sprint glyph
            // goes under that label.
            Glyph(Get<Text>(inGame, "_sprintLabel").transform, ControllerEmoteLookup.ControllerButton.LeftShoulder1, "Sprint");

            var gameOver = Add<GameOverUI>(Obj("GameOver", root.transform));
            var next = Button("NextLevel", gameOver.transform);
            var replay = Button("Replay", gameOver.transform);
            var toMenu = Button("MainMenu", gameOver.transform);
            next.onClick.AddListener(gameOver.ButtonLoadNextLevel);
            replay.onClick.AddListener(gameOver.ButtonReplayLevel);
            toMenu.onClick.AddListener(gameOver.ButtonLoadMainMenu);
            Set(gameOver, "_nextLevelButton", next.gameObject);
            // The array order is next, replay, menu. The later Fill leaves it alone because it is
            // no longer empty.
            Set(gameOver, "_buttons", new[] { next, replay, toMenu });
            Fill(gameOver);

            var gameUI = Add<GameUI>(Obj("GameUI"));
            root.transform.SetParent(gameUI.transform);
            gameUI.LevelConfig = GameAssets.Levels;
            Set(gameUI, "_inputModule", inputModule);
            Set(gameUI, "_playerMouse", playerMouse);
            Set(gameUI, "_mainMenu", mainMenu);
            Set(gameUI, "_inGameMenu", inGame);
            Set(gameUI, "_gameOverMenu", gameOver);
            Set(gameUI, "_galleryMenu", gallery);
            Set(gameUI, "_video", Add<VideoPlayer>(Obj("IntroVideo", root.transform)));
            // These three objects are made with no parent, so they sit at the top of the scene
            // rather than under the canvas. Their names drop the underscore.
            foreach (var visuals in new[] { "_mainMenuVisuals", "_gameOverSuccessVisuals", "_gameOverFailVisuals" })
                Set(gameUI, visuals, Obj(visuals.TrimStart('_')));
            // The GIF panel, with its open-folder and back buttons inside it.
            gameUI.GifUIContainer = Obj("GifUI", root.transform);
            var openFolder = Button("OpenGifFolder", gameUI.GifUIContainer.transform);
            openFolder.onClick.AddListener(gameUI.ButtonOpenGifFolder);
            gameUI.OpenFolderButton = openFolder.gameObject;
            var gifBack = Button("GifBack", gameUI.GifUIContainer.transform);
            // The back button calls EnableGifUI(false); the open-folder button above goes to
            // ButtonOpenGifFolder.
            gifBack.onClick.AddListener(() => gameUI.EnableGifUI(false));
            gameUI.GifBackButton = gifBack.gameObject;
            // GameUI is filled last, after every reference set by hand, so only its remaining
            // empty UI fields get new objects.
            Fill(gameUI);
        }
    }
}
