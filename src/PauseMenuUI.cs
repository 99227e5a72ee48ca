/*
 * Runs the pause overlay and the settings panel. Pausing caches and zeroes Time.timeScale; Resume
 * restores it unless the control mapper is open or settings are showing. Each Increment method
 * steps one setting by a signed amount, wraps or clamps it, applies it to the engine and redraws
 * its label, and a step of 0 only reapplies and redraws. Values are saved to PunkPlayerPrefs only
 * in CloseSettings.
 */
using I2.Loc;
using Rewired.Demos;
using Rewired.UI.ControlMapper;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Selnevex;
using MEC;

public class PauseMenuUI : MonoBehaviour {

    public static PauseMenuUI Instance;

    public enum KeyboardVariant {
        QWERTY,
        AZERTY,
        DVORAK,
        Custom,
        Count
    }

    public GameObject PauseMenuContainer;
    [SerializeField]
    private Image _pauseBG;
    public MainMenuUI MainMenuRef;
    public GameObject[] DisableOnSwitch;
    public GameObject ResumeButton;
    public GameObject SettingsButton;

    public GameObject FirstSettingsItem;

    [Header("Settings")]
    public GameObject SettingsContainer;
    public Text ResolutionValue;
    public Text FullscreenValue;
    public Text QualityValue;
    public Text GIFValue;
    public Text GlobalVolumeValue;
    public Text MusicVolumeValue;

    public Text ControlsValue;
    public Text ControlsDescription;
    public Text LanguageValue;

    public SettingsItem[] SettingsItems;

    [Header("Control Remapping")]
    public ControlMapper Mapper;
    public GameObject CustomMapperButton;

    /// <summary>
    /// Restored by Resume; it starts at 1, so a Resume without an earlier Pause gives normal speed.
    /// </summary>
    private float _cachedTimeScale = 1;
    public bool Paused { get; private set; }

    private int _resolutionIndex = 0;
    private bool _fullscreen = false;
    private int _gifValue = 3;
    private int _quality;
    private int _language = 0;

    public int Quality { get { return _quality; } }

    private float _globalVolume;
    private float _musicVolume;
    public AudioMixer Mixer;

    public static Resolution[] availResolutions;

    public KeyboardVariant ActiveKeyboardVariant { get; private set; }

    [SerializeField]
    private CanvasScaler _canvasScaler;


    public static void StoreAvailableResolutions()
    {
        // Only width and height are kept, so Distinct merges modes that differ only in refresh
        // rate, such as 1920x1080 at 60 and 144 Hz.
        availResolutions = Screen.resolutions.Select(resolution => new Resolution
        {
            width = resolution.width,
            height = resolution.height,
        }).Distinct().ToArray();

        // Drops modes shorter than 540 pixels, so 1280x720 stays and 800x480 goes.
        availResolutions = availResolutions.Where(r => r.height >= 540).ToArray();
    }

    void Awake()
    {
        Instance = this;

        StoreAvailableResolutions();
    }

    void Start () {
        InitAudio();

        _resolutionIndex = PunkPlayerPrefs.GetInt("Resolution", availResolutions.Length - 1);
        _fullscreen = PunkPlayerPrefs.GetInt("Fullscreen", 1) == 1;
        _gifValue = PunkPlayerPrefs.GetInt("GIFValue", 3);
        _quality = PunkPlayerPrefs.GetInt("Quality", 2);
        ActiveKeyboardVariant = (KeyboardVariant)PunkPlayerPrefs.GetInt("Controls", 0);
        _language = PunkPlayerPrefs.GetInt("Language", 0);

        // A step of 0 applies each loaded value and draws its label without changing it;
        // IncrementLanguage also redraws the GIF and controls labels in the new language.
        IncrementGIFValue(0);
        IncrementControls(0);
        IncrementResolution(0);
        IncrementLanguage(0);

        gameObject.SetActive(false);
    }

    
    void Update () {
        // Cancel backs out of settings only while no Player instance exists and the remapper is
        // closed.
        if (!Mapper.isOpen &&
             Player.Instance == null &&
             ControllerEmoteLookup.Instance.PlayerInput.GetButtonDown("Cancel"))
        {
            CloseSettings();
        }
    }

    public void OpenMapper() {
        Rewired.ReInput.userDataStore.Load();
        // Default keyboard maps are loaded only while the OpenedMapperOnce key is absent from the
        // standard PlayerPrefs, which are separate from PunkPlayerPrefs.
        bool openedOnce = PlayerPrefs.HasKey("OpenedMapperOnce");
        Rewired.Player rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        if (!openedOnce) {
            rewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
        }
        Mapper.Reset();
        Mapper.Open();
        UIPointer.Instance.HideHardwarePointer(false);
    }
    public void CloseMapper() {
        GameUI.Instance.SetMenuControllerMap(true);
    }

    public void InitAudio() {
        _globalVolume = PunkPlayerPrefs.GetFloat("GlobalVolume", 1);
        _musicVolume = PunkPlayerPrefs.GetFloat("MusicVolume", 1);
        SetVolume();
    }
    private void SetVolume() {
        // Volumes are kept as fractions from 0 to 1 and passed through LinearToDecibel before they
        // reach the mixer.
        Mixer.SetFloat("MasterVolume", ZUtils.LinearToDecibel(_globalVolume));
        Mixer.SetFloat("MusicVolume", ZUtils.LinearToDecibel(_musicVolume));
        MusicVolumeValue.text = string.Format("{0:0}%", (_musicVolume * 100));
        GlobalVolumeValue.text = string.Format("{0:0}%", (_globalVolume * 100));
    }

    public void TogglePause() {

        if (Record.Instance.IsSaving)
            return;

        if (Paused) {
            Resume();
        } else {
            Pause();
        }
        // Uses Paused after the toggle, which stays true if Resume only closed settings or
        // returned early because the mapper was open.
        GameUI.Instance.SetMenuControllerMap(Paused);
        if (!Paused) {
            ControllerEmote.RefreshAll();
        }

        EnableCursorIfHacking();
    }

    /// <summary>
    /// Shows the pointer while the player is hacking; with console navigation, the mouse is allowed
    /// only while hacking and not paused.
    /// </summary>
    private static void EnableCursorIfHacking()
    {
        if (Player.Instance != null && Player.Instance.IsHacking && UIPointer.Instance != null)
        {
            UIPointer.Instance.SetVisible(true);
        }

        if (GameUI.UseConsoleNavigation)
        {
            GameUI.Instance.AllowMouse(Player.Instance.IsHacking && !Instance.Paused);
        }
    }

    public void Pause(bool openMenu = true) {
        // The current scale is cached rather than assumed to be 1, so Resume returns to whatever
        // scale was active; 0.5 stays 0.5.
        _cachedTimeScale = Time.timeScale;
        Time.timeScale = 0;
        Paused = true;

        if (openMenu)
        {
            SetTallMenu(false);
            gameObject.SetActive(true);
        }

        // Reopening always lands on the main pause panel, and closing settings here also saves any
        // values left open.
        if (SettingsContainer.activeSelf) {
            CloseSettings();
        }
        
        if (openMenu && GameUI.UseConsoleNavigation)
        {
            Timing.RunCoroutine(SelectResumeDelayed());
        }
    }

    /// <summary>
    /// The selection is cleared, then Resume is selected one frame later, after the menu activated
    /// in Pause has had a frame.
    /// </summary>
    IEnumerator<float> SelectResumeDelayed()
    {
        EventSystem.current.SetSelectedGameObject(null);
        yield return 0;
        EventSystem.current.SetSelectedGameObject(ResumeButton);
    }

    public void Resume() {

        // While remapping, Resume does nothing, so toggling pause cannot close the menu under the
        // mapper.
        if (Mapper.isOpen)
            return;

        // With settings showing, Resume only goes back to the pause panel and leaves time stopped;
        // a second Resume unpauses.
        if (SettingsContainer.activeSelf) {
            CloseSettings();
            return;
        }
        Time.timeScale = _cachedTimeScale;
        Paused = false;
        Record.Instance.ResumeRecording();
        gameObject.SetActive(false);
        GameUI.Instance.SetMenuControllerMap(false);

        EnableCursorIfHacking();
    }

    public void OpenIntoSettingsMenu() {
        gameObject.SetActive(true);
        // Main menu buttons are made non-interactable while settings are open.
        MainMenuUI.SetMenuButtonsInteractable(false);
        Settings();
    }

    /// <summary>
    /// Reapplies resolution, fullscreen, quality and GIF length so their labels match the current
    /// values; the volume and controls labels keep what earlier calls drew.
    /// </summary>
    public void Settings() {
        PauseMenuContainer.SetActive(false);
        SettingsContainer.SetActive(true);
        SetTallMenu(true);
        IncrementResolution(0);
        IncrementFullscreen(0);
        IncrementQuality(0);
        IncrementGIFValue(0);

        if (GameUI.UseConsoleNavigation)
        {
            EventSystem.current.SetSelectedGameObject(FirstSettingsItem);
        }
    }

    public void ResetSettings() {
        // Defaults match those in Start, except that controls and language are left as they are;
        // nothing is saved until CloseSettings.
        _resolutionIndex = availResolutions.Length - 1;
        _fullscreen = true;
        _gifValue = 3;
        _quality = 2;
        _globalVolume = 1;
        _musicVolume = 1;
        IncrementResolution(0);
        IncrementFullscreen(0);
        IncrementQuality(0);
        IncrementGIFValue(0);
        SetVolume();
        if (Record.Instance != null) Record.Instance.InitialiaseRecorder();
    }

    public void CloseSettings() {
        PauseMenuContainer.SetActive(true);
        SettingsContainer.SetActive(false);
        // Settings are written to storage only here; the Increment methods apply changes to the
        // engine at once but never save them.
        PunkPlayerPrefs.SetInt("Resolution", _resolutionIndex);
        PunkPlayerPrefs.SetInt("Fullscreen", _fullscreen ? 1 : 0);
        PunkPlayerPrefs.SetInt("Quality", _quality);
        PunkPlayerPrefs.SetInt("GIFValue", _gifValue);
        PunkPlayerPrefs.SetInt("Language", _language);
        PunkPlayerPrefs.SetFloat("GlobalVolume", _globalVolume);
        PunkPlayerPrefs.SetFloat("MusicVolume", _musicVolume);
        PunkPlayerPrefs.SetInt("Controls", (int)ActiveKeyboardVariant);

        PunkPlayerPrefs.Save();

        if(Record.Instance != null) Record.Instance.InitialiaseRecorder();

        SetTallMenu(false);

        // With no GameSystem, the whole object hides and selection returns to the main menu's
        // settings button; in game, the pause panel stays up, with Settings selected under console
        // navigation and nothing selected otherwise.
        if (GameSystem.Instance == null)
        {
            gameObject.SetActive(false);
            MainMenuUI.SelectSettingsButton();
        }
        else if (GameUI.UseConsoleNavigation)
        {
            EventSystem.current.SetSelectedGameObject(SettingsButton);
        } else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        if (GameUI.UseConsoleNavigation)
        {
            foreach (var item in SettingsItems)
            {
                item.OnDeselect(null);
            }
        }

        GameUI.Instance.SetMenuControllerMap(true);
    }

    private void SetTallMenu(bool tall)
    {
        _pauseBG.rectTransform.sizeDelta = new Vector2(293.9f, tall ? 431.75f : 300);
    }

    public void Merch() {
        Application.OpenURL("http://merch.example/");
    }

    public void ButtonReturnToMenu() {
        Resume();
        GameUI.Instance.LoadMainMenu();
    }

    public void ButtonReplay() {
        Resume();
        GameUI.Instance.ReloadGame();
    }

    public void IncrementLanguage(int i) {
        _language += i;
        // The index wraps over ten languages, so -1 becomes 9 and 10 becomes 0, and it indexes the
        // source's language list directly, which therefore needs at least ten entries.
        int maxLanguage = 10;
        if (_language < 0) _language = maxLanguage-1;
        else if (_language >= maxLanguage) _language = 0;
        LocalizationManager.CurrentLanguage = LocalizationManager.Sources[0].GetLanguages(true)[_language];
        LanguageValue.text = LocalizationManager.GetTranslation("LANGUAGE_Name_Localised");
        
        // The GIF and controls labels are built from translations, so they are redrawn in the new
        // language.
        IncrementGIFValue(0);
        IncrementControls(0);
        if (MainMenuRef != null) {
            MainMenuRef.RefreshText();
        }

        if (GameSystem.Instance != null && InGameUI.Instance != null) {
            InGameUI.Instance.RefreshText();
        }
    }

    public void IncrementResolution(int i) {
        _resolutionIndex += i;
        // Wraps both ways: stepping down from 0 picks the last resolution, and stepping up from
        // the last picks 0.
        if (_resolutionIndex < 0) _resolutionIndex = availResolutions.Length-1;
        else if (_resolutionIndex >= availResolutions.Length) _resolutionIndex = 0;
        Screen.SetResolution(availResolutions[_resolutionIndex].width, availResolutions[_resolutionIndex].height, _fullscreen);

        // Ratios of 21:9 (2.33) or wider get a reference width of 1100 instead of 800; 2560x1080
        // gives 2.37 and so 1100, while 1920x1080 gives 1.78 and so 800.
        var ratio = (float)availResolutions[_resolutionIndex].width / (float)availResolutions[_resolutionIndex].height;
        var maxRatio = 21 / 9f;
        print("ratio : " + ratio);

        _canvasScaler.referenceResolution = new Vector2(ratio >= maxRatio ? 1100 : 800, 600);

        ResolutionValue.text = string.Format("{0} x {1}", availResolutions[_resolutionIndex].width.ToString(), availResolutions[_resolutionIndex].height.ToString());
    }

    public void IncrementQuality(int i) {
        _quality += i;
        // Quality levels 0 to 2 wrap, and the label is set only when that many quality names
        // exist.
        if (_quality < 0) _quality = 2;
        else if (_quality > 2) _quality = 0;
        QualitySettings.SetQualityLevel(_quality);
        if (QualitySettings.names.Length > _quality) {
            QualityValue.text = QualitySettings.names[_quality];
        }
    }

    public void IncrementControls(int i) {
        // Enum arithmetic: stepping below QWERTY wraps to Custom, and reaching Count wraps to
        // QWERTY, so Count is never stored.
        ActiveKeyboardVariant += i;
        if (ActiveKeyboardVariant < 0) {
            ActiveKeyboardVariant = KeyboardVariant.Custom;
        } else if (ActiveKeyboardVariant >= KeyboardVariant.Count) {
            ActiveKeyboardVariant = KeyboardVariant.QWERTY;
        }
        ControlsValue.text = ActiveKeyboardVariant.ToString();
        string keyString = "";
        switch (ActiveKeyboardVariant) {
            case KeyboardVariant.QWERTY:
                keyString = "WASD";
                break;
            case KeyboardVariant.AZERTY:
                keyString = "ZQSD";
                break;
            case KeyboardVariant.DVORAK:
                keyString = ",AOE";
                break;
        }

        GameUI.Instance.SetMenuControllerMap(true);

        CustomMapperButton.SetActive(false);
        if (ActiveKeyboardVariant == KeyboardVariant.Custom) {            
            ControlsDescription.text = LocalizationManager.GetTranslation("MENU_EXPERIMENTAL");
            CustomMapperButton.SetActive(true);
            ControlsValue.text = LocalizationManager.GetTranslation("MENU_KEY_CUSTOM");
        } else {
            GameUI.Instance.RestoreNonCustomMaps();
            ControlsDescription.text = string.Format(LocalizationManager.GetTranslation("MENU_OPTIONS_MOVE_WITH"), keyString);
        }
    }

    public void IncrementFullscreen(int i) {
        // Any nonzero step flips fullscreen; a step of 0 only reapplies the current resolution and
        // mode.
        if (i != 0) _fullscreen = !_fullscreen;
        Screen.SetResolution(availResolutions[_resolutionIndex].width, availResolutions[_resolutionIndex].height, _fullscreen);
        FullscreenValue.text = string.Format("{0}", LocalizationManager.GetTranslation(_fullscreen ? "MENU_OPTIONS_ON" : "MENU_OPTIONS_OFF"));
    }

    public void IncrementGIFValue(int i) {
        _gifValue += i;
        // The GIF length wraps over 0 to 10, where 0 means off: the label shows Off, and the
        // recorder and in-game GIF label are disabled.
        if (_gifValue < 0) _gifValue = 10;
        if (_gifValue > 10) _gifValue = 0;

        if (_gifValue == 0) {
            GIFValue.text = "Off";
        } else {
            GIFValue.text = string.Format(LocalizationManager.GetTranslation("GAME_GIF_LENGTH"), _gifValue); 
        }

        var enableGIF = _gifValue != 0;

        if (InGameUI.Instance != null) {
            string recordText = LocalizationManager.GetTranslation("GAME_ACTION_RECORD_GIF");
            string durationText = LocalizationManager.GetTranslation("GAME_ACTION_GIF_DURATION");
            // The record and duration strings are joined with a newline and share one format call,
            // so the length fills {0} in either line.
            InGameUI.Instance.GifLabel.text = string.Format(recordText + "\n" + durationText, _gifValue);
            InGameUI.Instance.GifLabel.enabled = enableGIF;
        }

        if (Record.Instance != null) Record.Instance.EnableRecorder(enableGIF);
    }

    public int GifLength { get { return _gifValue; } }

    public void IncrementGlobalVolume(float inc) {
        _globalVolume += inc;
        // Clamped, not wrapped: 0.95 plus 0.1 stays at 1.
        if (_globalVolume < 0) _globalVolume = 0;
        else if (_globalVolume > 1) _globalVolume = 1;
        SetVolume();
    }

    public void IncrementMusicVolume(float inc) {
        _musicVolume += inc;
        if (_musicVolume < 0) _musicVolume = 0;
        else if (_musicVolume > 1) _musicVolume = 1;
        SetVolume();
    }
}
