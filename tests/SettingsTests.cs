// Pause menu, settings, keyboard layouts, controller glyphs, languages and the prefs file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact sets up the menus or the prefs file through the helpers, then checks saved keys,
    /// screen and mixer values, loaded input maps and localised text.
    /// </summary>
    public class SettingsTests : GameTest
    {
        [Fact]
        public void PauseActionOpensTheMenuAndItsButtonsWork()
        {
            Assert.True(Play.PauseMenu());
            // Exactly one URL was opened by the pause menu, and its main menu button returned to
            // the main menu.
            Assert.Equal(new[] { "http://merch.example/" }, Engine.OpenedUrls);
            Assert.Equal(GameUI.MenuDisplay.MainMenu, GameUI.Instance.CurrentMenuDisplay);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void SettingsApplyAndTheNextStartReadsThemBack()
        {
            Assert.True(Play.Settings());
            // Saved Resolution 0 gives an 800 × 600 screen, GIFValue is 5, and Language 1 becomes
            // French.
            Assert.Equal((0, 5, 1), (PunkPlayerPrefs.GetInt("Resolution"), PunkPlayerPrefs.GetInt("GIFValue"), PunkPlayerPrefs.GetInt("Language")));
            Assert.Equal(0.9f, PunkPlayerPrefs.GetFloat("MusicVolume"), 3);   // from 1: the left button twice, the right once
            Assert.Equal((800, 600), (Screen.width, Screen.height));
            Play.Pause.Mixer.GetFloat("MusicVolume", out float music);
            // Starting from 1, two steps down and one step up give 0.9, so each step is 0.1. The
            // mixer holds decibels: 20·log10(0.9), about -0.915.
            Assert.Equal(20f * Mathf.Log10(0.9f), music, 3);
            Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
            // The GIF label is localised in French and shows the saved length of 5.
            Assert.Equal("G : enregistrer un GIF\n(5 dernières secondes)", InGameUI.Instance.GifLabel.text);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void SettingsWrapOrClampAtTheirEnds()
        {
            Play.Boot(firstStart: true);
            // An index of 99 is outside the resolution list. On the next boot the display must
            // still read 800 x 600.
            PunkPlayerPrefs.SetInt("Resolution", 99);
            PunkPlayerPrefs.Save();
            Play.Boot();
            Assert.True(Engine.RunUntil(() => Play.MainMenuVisible, 30f));
            Play.ClickMenu("_settingsButton");
            var pause = Play.Pause;
            Assert.Equal("800 x 600", pause.ResolutionValue.text);
            pause.IncrementGIFValue(-3);
            // Three steps down reach Off and hide the in-game GIF label. One more step down wraps
            // to 10.
            Assert.Equal(("Off", false), (pause.GIFValue.text, InGameUI.Instance.GifLabel.enabled));
            pause.IncrementGIFValue(-1);
            Assert.Equal(10, pause.GifLength);
            pause.IncrementQuality(-3);
            // Three steps down on quality must leave level 2.
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            pause.IncrementGlobalVolume(-2f);
            pause.Mixer.GetFloat("MasterVolume", out float master);
            // Master volume clamps at 0% and sets the mixer to -80 dB, not minus infinity from
            // log10 of 0.
            Assert.Equal(("0%", -80f), (pause.GlobalVolumeValue.text, master));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void KeyboardLayoutsDriveWithTheirKeysAndCustomPlaysTheSavedRemap()
        {
            Assert.True(Play.KeyboardLayouts());
            // AZERTY loads into the ingame category and DVORAK into the default category, and the
            // last layout shown describes WASD movement.
            Assert.Contains("LoadMap(Keyboard, 0, ingame, AZERTY)", RewiredInput.MapCalls);
            Assert.Contains("LoadMap(Keyboard, 0, default, DVORAK)", RewiredInput.MapCalls);
            Assert.Equal("Move with WASD", Play.Pause.ControlsDescription.text);

            // QWERTY's menu map came from the input data; back on Custom, play loads the saved remap from the store.
            var maps = Rewired.ReInput.players.GetPlayer(0).controllers.maps;
            // QWERTY's menu map binds MoveForwardButton to W.
            Assert.Equal(KeyCode.W, maps.GetFirstElementMapWithAction("MoveForwardButton", true).keyCode);
            // Three Controls clicks cycle back to Custom. Resuming must load only the saved ingame
            // map, which binds T, and leave the mapper closed.
            for (int i = 0; i < 3; i++) Play.ClickPause("Controls");
            Play.ClickPause("Close");
            Play.ClickPause("Resume");
            Assert.Equal("Keyboard 0 ingame/Default", string.Join("; ", RewiredInput.Maps.Where(m => m.Type == Rewired.ControllerType.Keyboard)));
            Assert.Equal(KeyCode.T, maps.GetFirstElementMapWithAction("MoveForwardButton", true).keyCode);
            Assert.False(RewiredInput.MapperOpen);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void PadsSwitchTheGlyphsTutorialAndHackCursor()
        {
            Assert.True(Play.ControllerGlyphs());
            RewiredInput.ConnectJoystick("Sony DualShock 4");
            // A frame must pass after connecting the pad, so the glyphs switch to the shoulder
            // button sprite and the pointer hides.
            Engine.Step();
            var sprint = Engine.Live<ControllerEmote>().First(e => e.ActionName == "Sprint");
            Assert.Equal("LeftShoulder1_PS4", sprint.ControllerIcon.sprite.name);
            Assert.False(RewiredInput.PointerVisible);
            sprint.ControllerIcon = null;   // a glyph with no pad icon, which the pad branch allows
            RewiredInput.DisconnectJoystick();
            // After the pad is unplugged, the glyph with no pad icon falls back to its keyboard
            // text, SHIFT, and the pointer shows again.
            Engine.Step();
            Assert.Equal(ControllerEmoteLookup.ControllerType.Keyboard, ControllerEmoteLookup.ActiveControllerType);
            Assert.Equal("SHIFT", Engine.GetField<UnityEngine.UI.Text>(sprint, "_keyboardTextOverride").text);
            Assert.True(RewiredInput.PointerVisible);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void LanguageCyclesTheTenLanguagesOfTheTermsFile()
        {
            var seen = new List<string>();
            Play.Output = seen.Add;
            try { Assert.True(Play.Languages()); }
            finally { Play.Output = _ => { }; }
            // Each language line looks like `Name: "…"`. Eleven lines hold ten distinct names, and
            // the first equals the last, so the cycle wraps after ten.
            var names = seen.Where(l => l.Contains(": \"")).Select(l => l.Substring(0, l.IndexOf(':'))).ToList();
            Assert.Equal(11, names.Count);
            Assert.Equal(10, names.Distinct().Count());
            Assert.Equal(names[0], names[10]);
            // Both the Russian name and the Russian start term come from the terms file.
            Assert.Contains(seen, l => l.StartsWith("Russian: \"Русский\", start \"Начать игру\""));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        /// <summary>
        /// Builds an entry key the way the prefs file expects: the first four bytes of the MD5 of
        /// the UTF-8 name.
        /// </summary>
        static byte[] Key(string name) => MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name)).Take(4).ToArray();

        static void BootWithFile(byte[] file)
        {
            // Overwrites the prefs file, boots, and runs a second so loading has finished before
            // any value is read.
            File.WriteAllBytes(PunkPlayerPrefs.FileName, file);
            Play.Boot();
            Engine.RunSeconds(1f);
        }

        [Fact]
        public void PrefsFileKeepsEachTypeAndShortFilesLeaveDefaults()
        {
            Play.Boot(firstStart: true);
            // A negative int, a float and a Cyrillic string are saved. A bool and an int are then
            // appended by hand, so the reader must step past the bool to reach Quality.
            PunkPlayerPrefs.SetInt("Resolution", -7);
            PunkPlayerPrefs.SetFloat("MusicVolume", 0.25f);
            PunkPlayerPrefs.SetString("Name", "Робот 1");
            PunkPlayerPrefs.Save();
            var bytes = new List<byte>(File.ReadAllBytes(PunkPlayerPrefs.FileName));
            bytes.AddRange(Key("Flag"));
            PunkPlayerPrefs.SaveObjToBytes(bytes, true);
            bytes.AddRange(Key("Quality"));
            PunkPlayerPrefs.SaveObjToBytes(bytes, 1);
            BootWithFile(bytes.ToArray());
            Assert.Equal((-7, 0.25f, "Робот 1", 1), (PunkPlayerPrefs.GetInt("Resolution"), PunkPlayerPrefs.GetFloat("MusicVolume"), PunkPlayerPrefs.GetString("Name", ""), PunkPlayerPrefs.GetInt("Quality")));

            // A string or a number cut short keeps the entries before it; a file shorter than one entry, or none, keeps every default.
            var cut = new List<byte>(Key("Quality"));
            PunkPlayerPrefs.SaveObjToBytes(cut, 1);
            cut.AddRange(Key("Name"));
            PunkPlayerPrefs.SaveObjToBytes(cut, "abc");
            // Dropping the last two bytes cuts the string short. Quality before it is kept as 1,
            // and Name falls back to x.
            BootWithFile(cut.Take(cut.Count - 2).ToArray());
            Assert.Equal((1, "x"), (PunkPlayerPrefs.GetInt("Quality"), PunkPlayerPrefs.GetString("Name", "x")));
            // Three bytes after the Quality key cut the number short, and booting must not throw.
            BootWithFile(cut.Take(Key("Quality").Length + 3).ToArray());
            Assert.Equal(0, Engine.ExceptionCount);
            BootWithFile(new byte[] { 1, 2, 3, 4 });
            // A four-byte file holds no whole entry. Quality reads its default of 2, not the 1
            // read by the earlier boot.
            Assert.Equal(2, PunkPlayerPrefs.GetInt("Quality", 2));
            File.Delete(PunkPlayerPrefs.FileName);
            Play.Boot();
            Engine.RunSeconds(1f);
            // With no file at all, GIFValue reads its default of 3.
            Assert.Equal(3, PunkPlayerPrefs.GetInt("GIFValue", 3));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
