// Play-throughs of the pause menu, the settings, the keyboard layouts, the controller glyphs, the languages and the prefs file.
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Play
    {
        public static PauseMenuUI Pause => Engine.Live<PauseMenuUI>()[0];

        /// <summary>Clicks a button of the pause page or of the settings page (the scene's button names).</summary>
        public static bool ClickPause(string button)
        {
            var target = Pause.GetComponentsInChildren<Button>(true).Concat(Pause.Mapper.GetComponentsInChildren<Button>(true)).First(b => b.name == button);
            bool clicked = UIHost.Click(target.gameObject);
            Engine.Step();
            return clicked;
        }

        static string Shown(Text text) => text.text.Replace("\n", " / ");

        /// <summary>The settings page's labels, as the player reads them.</summary>
        public static string SettingsLabels =>
            $"resolution {Pause.ResolutionValue.text}, fullscreen {Pause.FullscreenValue.text}, quality {Pause.QualityValue.text}, " +
            $"GIF {Pause.GIFValue.text}, volume {Pause.GlobalVolumeValue.text}, music {Pause.MusicVolumeValue.text}, " +
            $"controls {Pause.ControlsValue.text} ({Pause.ControlsDescription.text}), language {Pause.LanguageValue.text}";

        /// <summary>What the settings changed in the engine: screen, quality level and the mixer's decibels.</summary>
        public static string Applied(UnityEngine.Audio.AudioMixer mixer)
        {
            mixer.GetFloat("MasterVolume", out float master);
            mixer.GetFloat("MusicVolume", out float music);
            return $"screen {Screen.width}x{Screen.height} fullscreen {Screen.fullScreen}, quality level {QualitySettings.GetQualityLevel()}, " +
                   $"mixer master {master:0.0} dB music {music:0.0} dB";
        }

        /// <summary>From the main menu into level 1 (the intro skipped with Cancel), until the round's player drives.</summary>
        public static bool IntoLevel()
        {
            bool started = StartLevel(1);
            Engine.RunSeconds(1f);
            return started;
        }

        /// <summary>Taps a Rewired action: pressed for one frame, released the next.</summary>
        static void Tap(string action)
        {
            RewiredInput.TapButton(action);
            Engine.Step();
            Engine.Step();
        }

        static string PauseState => $"paused {Pause.Paused}, menu shown {Pause.gameObject.activeInHierarchy}, time scale {Time.timeScale}";

        /// <summary>In a level the pause action opens and closes the pause menu; its buttons resume, replay, return and open the shop.</summary>
        public static bool PauseMenu()
        {
            if (!IntoLevel()) return false;
            Say($"In level {GameUI.CurrentLevel}: {PauseState}");
            Tap("Pause");
            bool ok = Pause.Paused && Time.timeScale == 0f && Pause.gameObject.activeInHierarchy;
            Say($"Pause pressed: {PauseState}; keyboard map {KeyboardMaps}");
            float t = Time.time;
            Engine.RunSeconds(1f);
            ok &= Time.time == t;
            Say($"A second later the game time moved {Time.time - t:0.00} s");
            Tap("Pause");
            ok &= !Pause.Paused && Time.timeScale == 1f && !Pause.gameObject.activeInHierarchy;
            Say($"Pause pressed again: {PauseState}; keyboard map {KeyboardMaps}");
            Tap("Pause");
            ClickPause("Resume");
            ok &= !Pause.Paused;
            Say($"Paused, Resume clicked: {PauseState}");
            Tap("Pause");
            ClickPause("Settings");
            Tap("Cancel");
            ok &= Pause.Paused && !Pause.SettingsContainer.activeSelf;
            Say($"Paused, settings opened, Cancel: settings shown {Pause.SettingsContainer.activeSelf}, {PauseState}");
            Tap("Cancel");
            ok &= !Pause.Paused;
            Say($"Cancel again: {PauseState}");
            Tap("Pause");
            ClickPause("Merch");
            ok &= Engine.OpenedUrls.Count == 1;
            Say($"Merch clicked: opened {string.Join(", ", Engine.OpenedUrls)}");
            var round = GameSystem.Instance;
            ClickPause("Replay");
            ok &= Engine.RunUntil(() => GameSystem.Instance != null && GameSystem.Instance != round && global::Player.Instance != null, 10f);
            Say($"Replay clicked: level {GameUI.CurrentLevel} started anew {GameSystem.Instance != round}, {PauseState}");
            Engine.RunSeconds(1f);
            Tap("Pause");
            ClickPause("ReturnToMenu");
            ok &= Engine.RunUntil(() => MainMenuVisible, 10f) && Time.timeScale == 1f;
            Say($"Return to menu clicked: main menu {MainMenuVisible}, {PauseState}; errors {Engine.ExceptionCount}");
            return ok && Engine.ExceptionCount == 0;
        }

        static readonly string[] SettingKeys = { "Resolution", "Fullscreen", "Quality", "GIFValue", "Language", "Controls" };

        /// <summary>The eight settings as the prefs file holds them.</summary>
        public static string SavedSettings =>
            string.Join(", ", SettingKeys.Select(k => $"{k} {PunkPlayerPrefs.GetInt(k, -1)}")) +
            $", GlobalVolume {PunkPlayerPrefs.GetFloat("GlobalVolume", -1):0.0}, MusicVolume {PunkPlayerPrefs.GetFloat("MusicVolume", -1):0.0}";

        static string HudLabels =>
            $"sprint \"{Engine.GetField<Text>(InGameUI.Instance, "_sprintLabel").text}\", prompt \"{Engine.GetField<Text[]>(InGameUI.Instance, "_promptLabels")[0].text}\", " +
            $"GIF \"{Shown(InGameUI.Instance.GifLabel)}\" (shown {InGameUI.Instance.GifLabel.enabled})";

        /// <summary>
        /// The pause menu's settings in a level: three settings (the music volume lowered and raised again with its left
        /// and right buttons) and the language changed, settings closed (saved), then a second start of the game reads
        /// them back from the prefs file.
        /// </summary>
        public static bool Settings()
        {
            if (!IntoLevel()) return false;
            Tap("Pause");
            ClickPause("Settings");
            Say($"Paused, settings opened: {SettingsLabels}");
            Say($"Applied: {Applied(Pause.Mixer)}; HUD {HudLabels}");
            ClickPause("Resolution");
            ClickPause("GIF");
            ClickPause("GIF");
            ClickPause("MusicVolumeLeft");
            ClickPause("MusicVolumeLeft");
            Say($"Music volume's left button twice: music {Pause.MusicVolumeValue.text}; {Applied(Pause.Mixer)}");
            ClickPause("MusicVolume");
            ClickPause("Language");
            Say($"Resolution, GIF length (twice), music volume (down twice, up once) and language clicked: {SettingsLabels}");
            Say($"Applied: {Applied(Pause.Mixer)}; HUD {HudLabels}");
            ClickPause("Close");
            Say($"Settings closed: settings shown {Pause.SettingsContainer.activeSelf}, {PauseState}; saved {SavedSettings}");

            Boot();
            bool menu = Engine.RunUntil(() => MainMenuVisible, 30f);
            Say($"Second start, main menu {menu}: read back {SavedSettings}");
            ClickMenu("_settingsButton");
            Say($"Settings there: {SettingsLabels}; applied {Applied(Pause.Mixer)}; errors {Engine.ExceptionCount}");
            return menu && Engine.ExceptionCount == 0 && PunkPlayerPrefs.GetInt("GIFValue", 3) == 5;
        }

        /// <summary>The language option cycles the ten languages of the terms file, and the menus' labels follow.</summary>
        public static bool Languages()
        {
            if (!BootToMainMenu()) return false;
            ClickMenu("_settingsButton");
            var start = Engine.GetField<Button>(Menu, "_startButton").GetComponentInChildren<Text>();
            for (int i = 0; i <= 10; i++)
            {
                Say($"{I2.Loc.LocalizationManager.CurrentLanguage}: \"{Pause.LanguageValue.text}\", start \"{start.text}\", " +
                    $"level \"{MenuLevelLabel}\", GIF \"{Pause.GIFValue.text}\", controls \"{Pause.ControlsDescription.text}\"");
                ClickPause("Language");
            }
            Say($"errors {Engine.ExceptionCount}");
            return Engine.ExceptionCount == 0;
        }

        static string KeyboardMaps => string.Join("; ", RewiredInput.Maps.Where(m => m.Type == Rewired.ControllerType.Keyboard));

        static string Controls => $"{Pause.ControlsValue.text} ({Pause.ControlsDescription.text})";

        /// <summary>Holds a key in play for half a second; how far the vacuum drove forward.</summary>
        static float DriveWith(KeyCode key)
        {
            var vacuum = global::Player.Instance.transform;
            Vector3 start = vacuum.position, forward = vacuum.forward;
            Engine.PressKey(key);
            Engine.RunSeconds(0.5f);
            Engine.ReleaseKey(key);
            Engine.RunSeconds(0.2f);
            float driven = Vector3.Dot(vacuum.position - start, forward);
            Say($"  {key} held: the vacuum drove {driven:0.00} m forward");
            return driven;
        }

        /// <summary>Closes settings and resumes play; the forward key drives and the other key does not; then back into settings.</summary>
        static bool PlayWithLayout(KeyCode forward, KeyCode other)
        {
            ClickPause("Close");
            ClickPause("Resume");
            Say($"  in play: {(KeyboardMaps == "" ? "no keyboard map" : KeyboardMaps)}");
            bool ok = Mathf.Abs(DriveWith(other)) < 0.01f & DriveWith(forward) > 0.2f;
            Tap("Pause");
            ClickPause("Settings");
            return ok;
        }

        /// <summary>
        /// In a level's settings the keyboard layout cycles QWERTY, AZERTY, DVORAK, Custom: menus load the layout's
        /// "default" keyboard map, play its "ingame" one, whose keys drive the vacuum. Custom opens the remapper, binds
        /// forward and sprint to other keys, saves them with Done, and a level started anew plays with them.
        /// </summary>
        public static bool KeyboardLayouts()
        {
            if (!IntoLevel()) return false;
            Tap("Pause");
            ClickPause("Settings");
            var forward = new[] { KeyCode.W, KeyCode.Z, KeyCode.Comma };
            bool ok = true;
            for (int i = 0; i < 3; i++)
            {
                if (i > 0) ClickPause("Controls");
                Say($"{Controls}: menu {KeyboardMaps}; remapper button {Pause.CustomMapperButton.activeSelf}");
                ok &= PlayWithLayout(forward[i], i == 0 ? KeyCode.Z : KeyCode.W);
            }
            ClickPause("Controls");
            Say($"{Controls}: menu {KeyboardMaps}; remapper button {Pause.CustomMapperButton.activeSelf}");
            int calls = RewiredInput.MapCalls.Count;
            ClickPause("CustomMapper");
            Say($"Remapper opened: {RewiredInput.MapperOpen}; map calls {string.Join(", ", RewiredInput.MapCalls.Skip(calls))}");
            // Escape (Cancel) once while the remapper is open: it keeps the maps under it.
            Engine.PressKey(KeyCode.Escape);
            Engine.Step();
            Engine.ReleaseKey(KeyCode.Escape);
            Engine.Step();
            Say($"Escape pressed: remapper open {RewiredInput.MapperOpen}, {PauseState}; menu {KeyboardMaps}");
            ok &= RewiredInput.BindKey("MoveForwardButton", KeyCode.T) & RewiredInput.BindKey("Sprint", KeyCode.Tab);
            calls = RewiredInput.MapCalls.Count;
            ClickPause("Done");
            Say($"Forward bound to T, sprint to Tab, Done: open {RewiredInput.MapperOpen}; map calls {string.Join(", ", RewiredInput.MapCalls.Skip(calls))}; menu {KeyboardMaps}");
            ClickPause("Close");
            var round = GameSystem.Instance;
            ClickPause("Replay");
            ok &= Engine.RunUntil(() => GameSystem.Instance != null && GameSystem.Instance != round && global::Player.Instance != null, 10f);
            Engine.RunSeconds(1f);
            Say($"Level started anew: {KeyboardMaps}; glyphs: sprint {GlyphShown(Glyph("Sprint"))}, cancel {GlyphShown(Glyph("Cancel"))}");
            ok &= Mathf.Abs(DriveWith(KeyCode.W)) < 0.01f & DriveWith(KeyCode.T) > 0.2f && GlyphShown(Glyph("Sprint")) == "key TAB";
            Tap("Pause");
            ClickPause("Settings");
            ClickPause("Controls");
            Say($"{Controls}: menu {KeyboardMaps}; remapper button {Pause.CustomMapperButton.activeSelf}; errors {Engine.ExceptionCount}");
            return ok && Engine.ExceptionCount == 0;
        }

        static ControllerEmote Glyph(string action) => Engine.Live<ControllerEmote>().First(e => e.ActionName == action);

        static string GlyphShown(ControllerEmote glyph) => glyph.ControllerIcon.gameObject.activeSelf
            ? "icon " + glyph.ControllerIcon.sprite.name : "key " + Engine.GetField<Text>(glyph, "_keyboardTextOverride").text;

        static string Hud(ControllerEmote sprint) =>
            $"{ControllerEmoteLookup.ActiveControllerType}: sprint glyph {GlyphShown(sprint)}, " +
            $"tutorial for pad {Engine.GetField<GameObject>(InGameUI.Instance, "_movementTutorialController").activeSelf}, " +
            $"hack wheel cursor {Engine.GetField<RectTransform>(InGameUI.Instance, "_hackWheelCursor").gameObject.activeSelf}, pointer {RewiredInput.PointerVisible}";

        /// <summary>In a level, pads connecting and disconnecting switch the glyphs, the tutorial and the hack cursor.</summary>
        public static bool ControllerGlyphs()
        {
            if (!IntoLevel()) return false;
            var sprint = Glyph("Sprint");
            Say($"Level start: {Hud(sprint)}");
            // Driving a moment closes the movement tutorial, which blocks hack mode while it shows.
            RewiredInput.SetButton("MoveForwardButton", true);
            Engine.RunSeconds(0.5f);
            RewiredInput.SetButton("MoveForwardButton", false);
            Tap("Hack");
            Say($"Hack mode {(global::Player.Instance.IsHacking)}; {Hud(sprint)}");
            foreach (var pad in new[] { "Sony DualShock 4", "Nintendo Switch Pro Controller", "Xbox One Controller" })
            {
                RewiredInput.ConnectJoystick(pad);
                Engine.Step();
                Say($"{pad} connected: {Hud(sprint)}");
                RewiredInput.DisconnectJoystick();
                Engine.Step();
                Say($"Disconnected: {Hud(sprint)}");
            }
            Say($"errors {Engine.ExceptionCount}");
            return Engine.ExceptionCount == 0;
        }
    }
}
