/*
 * Runs the game's menus as a single persistent object and switches the UI between main menu,
 * loading, in-game, game over and cinematic states. ChangeMenu hides the current state and then
 * shows the requested one through ToggleMenu, and each toggle also reloads the Rewired controller
 * maps for player 0 and resets mouse access. Level progress is read from and written to
 * PunkPlayerPrefs and kept in static fields. StartGame leads either to the intro video or straight
 * to the loading screen and the async load of the main level. The same object also shows progress
 * for GIF saving and offers a static alpha fade for UI graphics.
 */
using System;
using System.Collections;
using System.Linq;
using I2.Loc;
using Rewired;
using Rewired.Demos;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Set by the first copy to run Awake; later copies destroy themselves and leave it unchanged.
    /// </summary>
    public static GameUI Instance;

    /// <summary>
    /// LevelProgress is the furthest saved level, clamped to the configured level count when
    /// loaded; CurrentLevel is the level that StartGame will play.
    /// </summary>
    static public int LevelProgress = 1;
    static public int CurrentLevel = 1;

    static public bool UseConsoleNavigation = false;

    /// <summary>
    /// Both are recomputed from CurrentLevel on every read, so they change as soon as CurrentLevel
    /// is assigned.
    /// </summary>
    static public bool InvisibleLevel { get { return CurrentLevel == 8; } }
    static public bool SmolLevel { get { return CurrentLevel == 9; } }

    public enum MenuDisplay
    {
        MainMenu,
        Loading,
        InGame,
        GameOver,
        Cinematic
    }

    public LevelConfig LevelConfig = null;

    [SerializeField] private RewiredStandaloneInputModule _inputModule;
    [SerializeField] private GameObject _playerMouse;

    [Header("Menu Components")]
    [SerializeField]
    private MainMenuUI _mainMenu;
    [SerializeField]
    private GameObject _loadingMenu;
    [SerializeField]
    private InGameUI _inGameMenu;
    [SerializeField]
    private GameOverUI _gameOverMenu;
    [SerializeField]
    private GameObject _cinematicMenu;
    [SerializeField]
    private GalleryUI _galleryMenu;

    [Header("MenuVisuals")]
    [SerializeField]
    private GameObject _mainMenuVisuals;
    [SerializeField]
    private GameObject _gameOverSuccessVisuals;
    [SerializeField]
    private GameObject _gameOverFailVisuals;

    [Header("Loading Animation")]
    [SerializeField]
    private GameObject _loadingIcon;

    [Header("Cinematic")] [SerializeField]
    private VideoPlayer _video;

    [SerializeField]
    private SwitchCinematic _switchCinematic;

    /// <summary>
    /// Starts at MainMenu, the enum's default value, so the first ChangeMenu in Awake hides
    /// MainMenu before showing it.
    /// </summary>
    public MenuDisplay CurrentMenuDisplay { get; private set; }

    [Header("GIF UI")]
    public GameObject GifUIContainer;
    public Text GifUIText;
    public Image GifProgressBar;
    public GameObject OpenFolderButton;
    public GameObject GifBackButton;
    /// <summary>
    /// Reads the container's own active flag, not whether it is visible in the hierarchy.
    /// </summary>
    public bool GifUIActive
    {
        get {
            return GifUIContainer.activeSelf;
        }
    }

    /// <summary>
    /// Does nothing while no instance is registered; otherwise destroys this object and the three
    /// visual roots it references, which live outside its hierarchy.
    /// </summary>
    public void WipeInstance()
    {
        if (Instance == null)
        {
            return;
        }
        Destroy(gameObject);
        Destroy(_mainMenuVisuals);
        Destroy(_gameOverSuccessVisuals);
        Destroy(_gameOverFailVisuals);
    }

    private void Awake()
    {
        // Runs before Instance is reassigned, so the object destroyed is this new one whenever an
        // instance was already set; that one stays the instance.
        WipeInstance();
        if (Instance != null) return;
        GalleryUI.GalleryUnlockLevel = 7;
        Instance = this;
        // DontDestroyOnLoad only applies to root objects, so the object is detached from any
        // parent first.
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
        // Needs LevelConfig already assigned, because the stored progress is clamped to its level
        // count.
        LoadLevelProgress();

        // Menus start deactivated so that ChangeMenu below switches from a known state.
        _mainMenu.gameObject.SetActive(false);
        _inGameMenu.gameObject.SetActive(false);
        _gameOverMenu.gameObject.SetActive(false);
        _cinematicMenu.SetActive(false);
        _galleryMenu.gameObject.SetActive(false);
        GifUIContainer.SetActive(false);


        ChangeMenu(MenuDisplay.MainMenu);
        
        // The visuals are separate roots that survive scene loads on their own, which is why
        // WipeInstance destroys them explicitly.
        DontDestroyOnLoad(_mainMenuVisuals);
        DontDestroyOnLoad(_gameOverSuccessVisuals);
        DontDestroyOnLoad(_gameOverFailVisuals);
    }
    
    public void AllowMouse(bool allow)
    {
        _playerMouse.SetActive(allow);
    }

    public void Start()
    {
        StartCoroutine(SetControllerMapDelayed());
    }

    IEnumerator SetControllerMapDelayed()
    {
        // Fixing an odd issue where keyboard inputs don't initiate on the first boot from remote
        yield return null;
        yield return null;
        Instance.SetMenuControllerMap(true);
    }

    /// <summary>
    /// The menu is switched first so the game-over UI is active before InitDisplay fills it in.
    /// </summary>
    public void GameOver(bool levelWon)
    {
        ChangeMenu(MenuDisplay.GameOver);
        _gameOverMenu.InitDisplay(levelWon);
    }

    /// <summary>
    /// The hide runs before the show, so the controller map and mouse state set by the new menu are
    /// the ones that stay. For example, InGame to GameOver enables the mouse while hiding InGame,
    /// disables it again, and re-enables it only when console navigation is off. Asking for the
    /// current menu hides it and then shows it again.
    /// </summary>
    public void ChangeMenu(MenuDisplay showMenu)
    {
        ToggleMenu(CurrentMenuDisplay, false);
        ToggleMenu(showMenu,true);
        CurrentMenuDisplay = showMenu;
    }

    /// <summary>
    /// Editor context-menu helpers that act on Rewired player 0.
    /// </summary>
    [ContextMenu("ClearMaps")]
    public void ClearMaps()
    {
        Rewired.Player player = ReInput.players.GetPlayer(0);
        player.controllers.maps.ClearAllMaps();
    }

    [ContextMenu("DefaultMaps")]
    public void DefaultMaps()
    {
        Rewired.Player player = ReInput.players.GetPlayer(0);
        player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
    }

    public void RestoreNonCustomMaps()
    {
        SetMenuControllerMap(true);
    }

    /// <summary>
    /// Supplies the layout name for every joystick map call.
    /// </summary>
    private string JoystickLayout()
    {
        return "Default";
    }

    /// <summary>
    /// The in-game joystick and mouse maps are loaded first. Then the saved user data store is
    /// loaded and the "default" category maps are cleared, so only "ingame" maps stay enabled. No
    /// keyboard map is loaded here; it comes only from the data store.
    /// </summary>
    [ContextMenu("CustomMaps")]
    public void CustomMaps()
    {
        Rewired.Player player = ReInput.players.GetPlayer(0);
        player.controllers.maps.ClearAllMaps();
        
        player.controllers.maps.LoadMap(ControllerType.Joystick, 0, "ingame", JoystickLayout());
        player.controllers.maps.LoadMap(ControllerType.Mouse, 0, "ingame", "Default");
        
        ReInput.userDataStore.Load();
        player.controllers.maps.ClearMapsInCategory(ControllerType.Keyboard, "default");
        player.controllers.maps.ClearMapsInCategory(ControllerType.Joystick, "default");
        
        player.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, "ingame", JoystickLayout());
        player.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, "ingame", "Default");
        player.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "ingame", "Default");
        
        ControllerEmote.RefreshAll();
    }

    /// <summary>
    /// Menus use the "default" map category and gameplay uses "ingame". PauseMenuUI.Instance and
    /// UIPointer.Instance must already exist.
    /// </summary>
    public void SetMenuControllerMap(bool isMenu)
    {
        Rewired.Player player = ReInput.players.GetPlayer(0);
        player.controllers.maps.ClearAllMaps();
        player.controllers.maps.LoadMap(ControllerType.Joystick, 0, isMenu ? "default" : "ingame", JoystickLayout());
        player.controllers.maps.LoadMap(ControllerType.Mouse, 0, isMenu ? "default" : "ingame", "Default");
        
        // The menu keyboard map uses the "Default" layout for the default QWERTY variant, and also for
        // Custom while in a menu; otherwise the variant name is the layout name.
        var keyboardLayout = (PauseMenuUI.Instance.ActiveKeyboardVariant == PauseMenuUI.KeyboardVariant.QWERTY)
                            ||(PauseMenuUI.Instance.ActiveKeyboardVariant == PauseMenuUI.KeyboardVariant.Custom && isMenu)
                            ? "Default" : PauseMenuUI.Instance.ActiveKeyboardVariant.ToString();
        
        player.controllers.maps.LoadMap(ControllerType.Keyboard, 0, isMenu ? "default" : "ingame", keyboardLayout);
        
        player.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, isMenu ? "default" : "ingame", JoystickLayout());
        player.controllers.maps.SetMapsEnabled(true, ControllerType.Mouse, isMenu ? "default" : "ingame", "Default");
        player.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, isMenu ? "default" : "ingame", keyboardLayout);
        
        // With the Custom variant, an active GameSystem and no pause, CustomMaps replaces
        // everything loaded above. This also happens when isMenu is true.
        if (PauseMenuUI.Instance.ActiveKeyboardVariant == PauseMenuUI.KeyboardVariant.Custom 
            && GameSystem.Instance != null && !PauseMenuUI.Instance.Paused)
        {
            CustomMaps();
        }
        
        // Non-short-circuit OR gives the same result: the pointer shows in menus, or in play when
        // no Player exists.
        UIPointer.Instance.SetVisible(Player.Instance == null | isMenu);
    }


    /// <summary>
    /// Each case resets the controller map whether the menu is being shown or hidden, and the mouse
    /// is disabled before every case.
    /// </summary>
    private void ToggleMenu(MenuDisplay menu, bool show)
    {
        AllowMouse(false);
        switch (menu)
        {
            case MenuDisplay.MainMenu:
                SetMenuControllerMap(true);
                _mainMenu.gameObject.SetActive(show);
                EnableMainMenuVisuals(show);
                EnableGameOverVisuals(false);
                // Called on both show and hide, so hiding the main menu also reruns its setup.
                _mainMenu.Start();
                MainMenuUI.SetMenuButtonsInteractable(true);
                break;

            case MenuDisplay.Loading:
                SetMenuControllerMap(true);
                _loadingMenu.SetActive(show);
                break;

            case MenuDisplay.InGame:
                SetMenuControllerMap(false);
                AllowMouse(true);
                _inGameMenu.gameObject.SetActive(show);
                // Cancels any LeanTween tweens on the loading icon.
                LeanTween.cancel(_loadingIcon);
                break;

            case MenuDisplay.GameOver:
                SetMenuControllerMap(true);
                if (!UseConsoleNavigation)
                {
                    AllowMouse(true);
                }
                _gameOverMenu.gameObject.SetActive(show);
        
                break;

            case MenuDisplay.Cinematic:
                SetMenuControllerMap(true);
                _cinematicMenu.SetActive(show);
                break;
        }
    }

    public void EnableMainMenuVisuals(bool on)
    {
        _mainMenuVisuals.SetActive(on);
    }

    /// <summary>
    /// When on, exactly one of the success or fail visuals is active; when off, both are hidden.
    /// </summary>
    public void EnableGameOverVisuals(bool on, bool success = true)
    {
        if (on)
        {
            _gameOverSuccessVisuals.SetActive(success);
            _gameOverFailVisuals.SetActive(!success);
            
        }
        else
        {
            _gameOverSuccessVisuals.SetActive(false);
            _gameOverFailVisuals.SetActive(false);
        }
    }

    /// <summary>
    /// Static managers are reset before the active scene is reloaded. LoadScene finishes its load
    /// on the next frame, so the switch to InGame happens before the reloaded scene exists.
    /// </summary>
    public void ReloadGame()
    {
        ChangeMenu(MenuDisplay.Loading);
        NPCManager.Reset();
        PoolController.ResetPoolables();
        FollowCamera.playerDead = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        ChangeMenu(MenuDisplay.InGame);
    }

    public void LoadMainMenu()
    {
        // Only starts the unload; the cleanup below runs while it is in progress.
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
        // Window sounds on used routes are stopped before NPCManager.Reset runs.
        foreach (var route in NPCManager.usedRoutes)
        {
            route.Spawn.GetComponent<Spawner>().StopWindowSounds();
        }
        NPCManager.Reset();
        PoolController.ResetPoolables();
        FollowCamera.playerDead = false;
        ChangeMenu(MenuDisplay.MainMenu);
        MainMenuUI.InitMainMenuStatic();
        MainMenuUI.SelectFirstButton();
    }


    /// <summary>
    /// Writes and flushes the value before updating the static copy.
    /// </summary>
    public void SaveLevel(int level)
    {
        PunkPlayerPrefs.SetInt("LevelProgress", level);
        PunkPlayerPrefs.Save();
        LevelProgress = level;
        Debug.Log("Saved level progress: " + level);
    }

    public void LoadLevelProgress()
    {
        // Defaults to 1 and is only capped at the top: a stored 12 with 9 configured levels
        // becomes 9.
        LevelProgress = PunkPlayerPrefs.GetInt("LevelProgress", 1);
        if (LevelProgress > LevelConfig.Levels.Count)
        {
            LevelProgress = LevelConfig.Levels.Count;
        }
        CurrentLevel = LevelProgress;
        Debug.Log("Loaded level progress: " + LevelProgress);
    }

    public void ContinueGame()
    {
        // Caps the resumed level at 6, so a progress of 8 continues at level 6; a result of 1
        // plays the intro video.
        CurrentLevel = Mathf.Min(LevelProgress,6);
        StartGame();
    }

    public void StartGame()
    {
        // Level 1 goes through the cinematic, which loads the main level itself when it ends.
        if (CurrentLevel == 1)
        { 
            PlayCinematic();
            return;
        }

        ChangeMenu(MenuDisplay.Loading);
        LoadMainLevel();
    }

    public void PlayCinematic()
    {
        ChangeMenu(MenuDisplay.Cinematic);
        UIPointer.Instance.SetVisible(false);
        StartCoroutine(PlayCinematicCo());
    }

    IEnumerator PlayCinematicCo()
    {
        _mainMenu.gameObject.SetActive(false);
        // The video is read from StreamingAssets through a file URL.
        var path = "file://" + Application.streamingAssetsPath + "/roombo-video-streaming.mp4";

        _video.url = path;
        _video.Prepare();
        if (_switchCinematic != null)
        {
            _switchCinematic.gameObject.SetActive(false);
        }

        _video.Play();
        // Time.deltaTime is added up until 35.9583 seconds have passed. Cancel is checked after
        // each yielded frame, so it can cut the video short.
        const float waitTime = 35.9583f;
        for (var t = 0.0f; t < waitTime; t += Time.deltaTime)
        {
            yield return null;
            if (ControllerEmoteLookup.Instance.PlayerInput.GetButton("Cancel"))
            {
                break;
            }
        }

        _cinematicMenu.SetActive(false);
        _video.Stop();
        ChangeMenu(MenuDisplay.Loading);    
        LoadMainLevel();
    }

    public void LoadMainLevel()
    {
        StartCoroutine(LoadMainLevelCo());
    }

    /// <summary>
    /// The icon rotation is reset, then the icon spins at 500 degrees per second clockwise about Z
    /// until the load completes.
    /// </summary>
    IEnumerator LoadMainLevelCo()
    {
        var level = "MainLevel";
        var asyncLoad = SceneManager.LoadSceneAsync(level);
        _loadingIcon.transform.eulerAngles = Vector3.zero;
        while (!asyncLoad.isDone)
        {
            yield return null;
            _loadingIcon.transform.Rotate(Vector3.forward, -Time.deltaTime * 500f);
        }
    }

    public static IEnumerator Fade(bool fadeIn, float duration, params Graphic[] graphics)
    {
        // A duration near zero sets the final alpha at once and avoids dividing by almost zero.
        if (Math.Abs(duration) < 0.001f)
        {
            foreach (var graphic in graphics)
            {
                ChangeAlpha(fadeIn?1:0, graphic);
            }
            yield break;
        }

        // Uses unscaled time, so fades still run while timeScale is 0. With duration 0.5 and 16 ms
        // frames, t rises by about 0.032 per frame.
        for(var t = 0f; t < 1f; t += Time.unscaledDeltaTime / duration)
        {
            foreach (var graphic in graphics)
            {
                ChangeAlpha(fadeIn?t:1f-t, graphic);
            }
            yield return null;
        }

        // The loop stops with t below 1, so the exact end alpha is set here.
        foreach (var graphic in graphics)
        {
            ChangeAlpha(fadeIn ? 1 : 0, graphic);
        }
    }

    static void ChangeAlpha(float alpha, params Graphic[] graphics)
    {
        foreach (var graphic in graphics)
        {
            // Color is a struct returned by a property, so it is copied, changed and assigned
            // back.
            var col = graphic.color;
            col.a = alpha;
            graphic.color = col;
        }
    }

    public void EnableGifUI(bool on)
    {
        if (on)
        {
            // Starts the pause one frame later rather than immediately.
            StartCoroutine(PauseDelayed()); // Fix NullRef problem in the first screenshot taken in first level
            GifUIContainer.SetActive(true);
            GifUIText.text = LocalizationManager.GetTranslation("MENU_GIF_SAVING");
            GifProgressBar.fillAmount = 0;
            GifBackButton.SetActive(true);
            // The back and open-folder buttons end up hidden until CompleteGifSaving shows them.
            OpenFolderButton.SetActive(false);
            GifBackButton.SetActive(false);
            GameUI.Instance.SetMenuControllerMap(true);
        }
        else
        {
            GifUIContainer.SetActive(false);
            // Closing resumes play and restores the in-game controller map.
            PauseMenuUI.Instance.Resume();
            GameUI.Instance.SetMenuControllerMap(false);
        }
        
    }

    private IEnumerator PauseDelayed()
    {
        yield return null;
        PauseMenuUI.Instance.Pause(false);
    }


    public void UpdateGifProgress(float progress)
    {
        GifProgressBar.fillAmount = progress;
        // Progress is a 0 to 1 fraction; 0.456 fills 45.6% of the bar and shows "46%", since {0:0}
        // rounds.
        GifUIText.text = string.Format(LocalizationManager.GetTranslation("MENU_GIF_SAVING") + "\n{0:0}%", progress * 100f);
    }

    public void CompleteGifSaving()
    {
        GifProgressBar.fillAmount = 1;
        GifUIText.text = LocalizationManager.GetTranslation("MENU_GIF_SAVED_GIF");
        OpenFolderButton.SetActive(true);
        GifBackButton.SetActive(true);
    }

    public void ButtonOpenGifFolder()
    {
        // Does nothing when no recorder instance exists.
        if (Record.Instance != null)
        {
            Record.Instance.OpenGifFolder();
        }
    }
}
