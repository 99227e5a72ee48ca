using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The main menu: start a chosen level, continue, gallery, settings and quit. GameUI shows and
/// hides it; the static helpers let the gallery, the settings and the splash reach the one menu.
/// </summary>
public class MainMenuUI : MonoBehaviour
{
    private static MainMenuUI _instance;

    [Header("Buttons")]
    [SerializeField]
    private Button _startButton;
    [SerializeField]
    private Button _continueButton;
    [SerializeField]
    private Button _galleryButton;
    [SerializeField]
    private Button _settingsButton;
    [SerializeField]
    private Button _quitButton;

    [Header("Level Select")]
    [SerializeField]
    private Button _previousLevelButton;
    [SerializeField]
    private Button _nextLevelButton;
    [SerializeField]
    private Text _levelLabel;

    [Header("Menus")]
    [SerializeField]
    private GalleryUI _gallery;

    private int _selectedLevel = 1;
    private bool _buttonsWired;

    /// <summary>
    /// GameUI also calls this directly each time the menu is shown or hidden, so the listeners are
    /// added only on the first call.
    /// </summary>
    public void Start()
    {
        _instance = this;

        if (!_buttonsWired)
        {
            _startButton.onClick.AddListener(ButtonStartGame);
            _continueButton.onClick.AddListener(ButtonContinue);
            _previousLevelButton.onClick.AddListener(ButtonPreviousLevel);
            _nextLevelButton.onClick.AddListener(ButtonNextLevel);
            _galleryButton.onClick.AddListener(ButtonGallery);
            _settingsButton.onClick.AddListener(ButtonSettings);
            _quitButton.onClick.AddListener(ButtonQuit);
            _buttonsWired = true;
        }

        Init();
    }

    private void Init()
    {
        // LevelProgress is 1-based and starts at 1, so Continue is offered once level 1 is beaten.
        _continueButton.gameObject.SetActive(GameUI.LevelProgress > 1);
        _galleryButton.interactable = GalleryUI.HasUnlockedGallery;

        // The selection starts at the current level, which loading the progress sets to the
        // furthest level reached.
        _selectedLevel = Mathf.Clamp(GameUI.CurrentLevel, 1, MaxSelectableLevel());

        RefreshText();
    }

    /// <summary>
    /// Any level up to the furthest one reached can be played. LevelProgress is already clamped to
    /// the level count when it is loaded, but not when it is saved.
    /// </summary>
    private static int MaxSelectableLevel()
    {
        int maxLevel = GameUI.LevelProgress;
        if (GameUI.Instance != null && GameUI.Instance.LevelConfig != null)
        {
            maxLevel = Mathf.Min(maxLevel, GameUI.Instance.LevelConfig.Levels.Count);
        }
        return Mathf.Max(maxLevel, 1);
    }

    public void RefreshText()
    {
        SetButtonLabel(_startButton, "MENU_START_GAME");
        SetButtonLabel(_continueButton, "MENU_CONTINUE");
        SetButtonLabel(_galleryButton, "MENU_GALLERY");
        SetButtonLabel(_settingsButton, "MENU_SETTINGS");
        SetButtonLabel(_quitButton, "MENU_QUIT");
        RefreshLevelLabel();
    }

    /// <summary>
    /// A hidden button's label is found again once it is shown, since Init refreshes the text.
    /// </summary>
    private static void SetButtonLabel(Button button, string term)
    {
        Text label = button.GetComponentInChildren<Text>();
        if (label != null)
        {
            label.text = LocalizationManager.GetTranslation(term);
        }
    }

    private void RefreshLevelLabel()
    {
        _levelLabel.text = string.Format(LocalizationManager.GetTranslation("MENU_LEVEL"), _selectedLevel);
    }

    private void ButtonStartGame()
    {
        GameUI.CurrentLevel = _selectedLevel;
        GameUI.Instance.StartGame();
    }

    private void ButtonContinue()
    {
        GameUI.Instance.ContinueGame();
    }

    private void ButtonPreviousLevel()
    {
        ChangeLevel(-1);
    }

    private void ButtonNextLevel()
    {
        ChangeLevel(1);
    }

    /// <summary>
    /// The selection stops at level 1 and at the furthest level reached; it does not wrap.
    /// </summary>
    private void ChangeLevel(int step)
    {
        _selectedLevel = Mathf.Clamp(_selectedLevel + step, 1, MaxSelectableLevel());
        RefreshLevelLabel();
    }

    private void ButtonGallery()
    {
        _gallery.OpenGallery();
    }

    private void ButtonSettings()
    {
        PauseMenuUI.Instance.OpenIntoSettingsMenu();
    }

    private void ButtonQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Locks the menu while the gallery or the settings are open. Unlocking leaves the gallery
    /// button locked until the gallery has been unlocked.
    /// </summary>
    public static void SetMenuButtonsInteractable(bool interactable)
    {
        // Nothing to lock before the UI scene has brought the menu in.
        if (_instance == null)
        {
            return;
        }

        _instance._startButton.interactable = interactable;
        _instance._continueButton.interactable = interactable;
        _instance._previousLevelButton.interactable = interactable;
        _instance._nextLevelButton.interactable = interactable;
        _instance._settingsButton.interactable = interactable;
        _instance._quitButton.interactable = interactable;
        _instance._galleryButton.interactable = interactable && GalleryUI.HasUnlockedGallery;
    }

    /// <summary>
    /// Continue comes first when it is offered, otherwise Start.
    /// </summary>
    public static void SelectFirstButton()
    {
        if (_instance == null)
        {
            return;
        }

        Button first = _instance._continueButton.gameObject.activeSelf ? _instance._continueButton : _instance._startButton;
        Select(first);
    }

    /// <summary>
    /// Closing the gallery comes back here, and the gallery never unlocks the menu itself.
    /// </summary>
    public static void SelectGalleryButton()
    {
        if (_instance == null)
        {
            return;
        }

        SetMenuButtonsInteractable(true);
        Select(_instance._galleryButton);
    }

    /// <summary>
    /// Closing settings opened from the main menu comes back here; the menu was locked on opening.
    /// </summary>
    public static void SelectSettingsButton()
    {
        if (_instance == null)
        {
            return;
        }

        SetMenuButtonsInteractable(true);
        Select(_instance._settingsButton);
    }

    /// <summary>
    /// Reads the progress, the gallery unlock and the labels again after returning from a level.
    /// </summary>
    public static void InitMainMenuStatic()
    {
        if (_instance != null)
        {
            _instance.Init();
        }
    }

    private static void Select(Button button)
    {
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(button.gameObject);
        }
    }
}
