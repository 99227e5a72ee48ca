using System.Collections;
using I2.Loc;
using Rewired;
using Rewired.Demos;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game HUD: health, energy, loot, control prompts, the movement tutorial and the cleaning
/// panel. It also reads the in-game pause input, and steers the hack-wheel cursor when a pad is
/// used. GameUI keeps it inactive outside play.
/// </summary>
public class InGameUI : MonoBehaviour
{
    public static InGameUI Instance;

    /// <summary>
    /// Values index _promptSets and _promptLabels, so both arrays follow this order.
    /// </summary>
    public enum ControlPromptSet
    {
        Standard,
        Hacking,
        Holding,
        RamAiming
    }

    /// <summary>
    /// Translation terms of the prompt labels, in ControlPromptSet order.
    /// </summary>
    private static readonly string[] PromptTerms =
    {
        "GAME_PROMPT_STANDARD",
        "GAME_PROMPT_HACKING",
        "GAME_PROMPT_HOLDING",
        "GAME_PROMPT_RAM_AIMING"
    };

    /// <summary>
    /// A stick tilted less than this keeps the last wheel direction.
    /// </summary>
    private const float HackWheelDeadZone = 0.3f;

    [Header("Health")]
    [SerializeField]
    private Image[] _healthIcons;

    [Header("Energy")]
    [SerializeField]
    private Image _energyMeter;
    [SerializeField]
    private Text _ramLabel;

    [Header("Loot")]
    [SerializeField]
    private Text _lootTitle;
    [SerializeField]
    private Image[] _lootIcons;
    [SerializeField]
    private Sprite _lootSafeSprite;
    [SerializeField]
    private Sprite _lootCarriedSprite;
    [SerializeField]
    private Sprite _lootTakenSprite;
    [SerializeField]
    private Text _itemTakenAlert;

    [Header("Cleaning")]
    [SerializeField]
    private GameObject _dirtPanel;
    [SerializeField]
    private Text _dirtTitle;
    [SerializeField]
    private Text _dirtPercentage;
    [SerializeField]
    private Text _dirtCountdown;

    [Header("Control Prompts")]
    [SerializeField]
    private GameObject[] _promptSets;
    [SerializeField]
    private Text[] _promptLabels;
    [SerializeField]
    private Text _holdLabel;
    [SerializeField]
    private Text _sprintLabel;

    [Header("Tutorial")]
    [SerializeField]
    private GameObject _movementTutorial;
    [SerializeField]
    private Text _movementTutorialLabel;
    [SerializeField]
    private GameObject _movementTutorialKeyboard;
    [SerializeField]
    private GameObject _movementTutorialController;

    [Header("GIF")]
    public Text GifLabel;

    [Header("Hack Wheel")]
    [SerializeField]
    private RectTransform _hackWheelCursor;

    private bool _lootDirty;
    private Coroutine _alertCoroutine;

    /// <summary>
    /// The GIF saving overlay takes over input while it is open, so the player and the camera
    /// ignore theirs.
    /// </summary>
    public bool BlockInput
    {
        get { return GameUI.Instance != null && GameUI.Instance.GifUIActive; }
    }

    /// <summary>
    /// True while the movement tutorial is showing; it closes once the player has driven.
    /// </summary>
    public bool TutorialActive
    {
        get { return _movementTutorial.activeSelf; }
    }

    /// <summary>
    /// A connected pad aims hacks with the stick wheel; keyboard and mouse aim with the pointer.
    /// </summary>
    public bool UseHackWheelCursor
    {
        get { return ControllerEmoteLookup.ActiveControllerType != ControllerEmoteLookup.ControllerType.Keyboard; }
    }

    /// <summary>
    /// Turns Vector3.up about the view axis, so HackWheelAngle * Vector3.up is the screen direction
    /// the stick points in.
    /// </summary>
    public Quaternion HackWheelAngle { get; private set; }

    void Awake()
    {
        Instance = this;
        HackWheelAngle = Quaternion.identity;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Update()
    {
        Rewired.Player input = ReInput.players.GetPlayer(0);

        if (!BlockInput)
        {
            CheckPauseInput(input);
        }

        // Hack selection, like the player's own input, stops while the game is paused.
        if (PauseMenuUI.Instance == null || !PauseMenuUI.Instance.Paused)
        {
            UpdateHackWheel(input);
        }

        if (TutorialActive && Player.Instance != null && Player.Instance.StartedMoving)
        {
            _movementTutorial.SetActive(false);
        }

        UpdateDirtCountdown();
    }

    void LateUpdate()
    {
        if (_lootDirty)
        {
            _lootDirty = false;
            RedrawLoot();
        }
    }

    /// <summary>
    /// Pause opens and closes the pause menu. While paused, Cancel also backs out: from the
    /// settings page to the pause page first, then back to play.
    /// </summary>
    private void CheckPauseInput(Rewired.Player input)
    {
        // No pausing once the player is dying or gone; the death sequence owns the time scale.
        // The open remapper keeps Pause and Cancel to itself, as PauseMenuUI does.
        if (PauseMenuUI.Instance == null || Player.Instance == null || Player.Instance._PreDeath ||
            PauseMenuUI.Instance.Mapper.isOpen)
        {
            return;
        }

        if (input.GetButtonDown("Pause") || (PauseMenuUI.Instance.Paused && input.GetButtonDown("Cancel")))
        {
            PauseMenuUI.Instance.TogglePause();
        }
    }

    /// <summary>
    /// FollowCamera skips its pointer raycast while the wheel is in use, so the wheel selection is
    /// driven from here every frame of hack mode.
    /// </summary>
    private void UpdateHackWheel(Rewired.Player input)
    {
        if (!UseHackWheelCursor || Player.Instance == null || !Player.Instance.IsHacking
            || FollowCamera.playerDead || FollowCamera.Instance == null)
        {
            return;
        }

        // The right stick aims, since the left one still drives. Up on the stick is up the screen:
        // a stick at (1, 0) gives -90 degrees about z, which turns up into right.
        float x = input.GetAxis("Hack Horizontal");
        float y = input.GetAxis("Hack Vertical");
        if (x * x + y * y > HackWheelDeadZone * HackWheelDeadZone)
        {
            HackWheelAngle = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(-x, y) * Mathf.Rad2Deg));
        }

        _hackWheelCursor.localRotation = HackWheelAngle;
        FollowCamera.Instance.UpdateHackWheel();
    }

    private void UpdateDirtCountdown()
    {
        if (!_dirtPanel.activeSelf || GameSystem.Instance == null)
        {
            return;
        }

        // Whole seconds left, counting down from 59 to 0.
        _dirtCountdown.text = Mathf.CeilToInt(Mathf.Max(GameSystem.Instance.FinalCountdown, 0f)).ToString();
    }

    /// <summary>
    /// Called by GameSystem as the level starts, so nothing from the last round is left showing.
    /// </summary>
    public void StartRound()
    {
        if (_alertCoroutine != null)
        {
            StopCoroutine(_alertCoroutine);
            _alertCoroutine = null;
        }
        _itemTakenAlert.gameObject.SetActive(false);

        RefreshText();
        UpdateHealth();
        if (Player.Instance != null)
        {
            UpdateBloodMeter(Player.Instance._energyPercentage);
            ToggleRamControl(Player.Instance._energyPercentage >= 1f);
        }

        HackWheelAngle = Quaternion.identity;
        SetControlPromptSet(ControlPromptSet.Standard);
        SetHoldLabel(false);
        // A round starts at sneak speed, where the sprint prompt is offered.
        SetSprintLabel(true);
        ShowDirtUI(false);

        // The movement tutorial is shown on the first level only.
        _movementTutorial.SetActive(GameUI.CurrentLevel == 1);
        MovementTutorial();
    }

    /// <summary>
    /// Shows the keyboard or the pad version of the tutorial, matching the controller in use.
    /// </summary>
    public void MovementTutorial()
    {
        bool keyboard = ControllerEmoteLookup.ActiveControllerType == ControllerEmoteLookup.ControllerType.Keyboard;
        _movementTutorialKeyboard.SetActive(keyboard);
        _movementTutorialController.SetActive(!keyboard);
    }

    public void SetControlPromptSet(ControlPromptSet set)
    {
        for (int i = 0; i < _promptSets.Length; i++)
        {
            _promptSets[i].SetActive(i == (int)set);
        }

        SetHackCursorVisible();
    }

    public void SetHoldLabel(bool on)
    {
        _holdLabel.gameObject.SetActive(on);
    }

    public void SetSprintLabel(bool on)
    {
        _sprintLabel.gameObject.SetActive(on);
    }

    /// <summary>
    /// In hack mode a pad uses the wheel cursor and hides the pointer; keyboard and mouse use the
    /// pointer. Outside hack mode the pointer is left to its owners.
    /// </summary>
    public void SetHackCursorVisible()
    {
        bool hacking = gameObject.activeInHierarchy && Player.Instance != null && Player.Instance.IsHacking;
        _hackWheelCursor.gameObject.SetActive(hacking && UseHackWheelCursor);

        if (hacking && UIPointer.Instance != null)
        {
            UIPointer.Instance.SetVisible(!UseHackWheelCursor);
        }
    }

    /// <summary>
    /// Health icons from the left, one per point of Player.health (3 at most).
    /// </summary>
    public void UpdateHealth()
    {
        // The player is destroyed on death, which leaves no health to show.
        int health = Player.Instance != null ? Player.Instance.health : 0;
        for (int i = 0; i < _healthIcons.Length; i++)
        {
            _healthIcons[i].enabled = i < health;
        }
    }

    /// <summary>
    /// The ram prompt shows at full energy, when releasing Charge can prepare a ram.
    /// </summary>
    public void ToggleRamControl(bool on)
    {
        _ramLabel.gameObject.SetActive(on);
    }

    public void UpdateBloodMeter(float energy)
    {
        _energyMeter.fillAmount = Mathf.Clamp01(energy);
    }

    /// <summary>
    /// One icon per valuable in play. Rooms count the valuables in their Awake, which is why
    /// GameSystem calls this a frame after the level starts.
    /// </summary>
    public void InitLoot()
    {
        int count = GameSystem.Instance.ValuablesInitial;
        for (int i = 0; i < _lootIcons.Length; i++)
        {
            _lootIcons[i].gameObject.SetActive(i < count);
        }

        UpdateLootUI();
    }

    /// <summary>
    /// Room.Completed calls this before it counts the valuable as taken, so the icons are redrawn
    /// in LateUpdate, once the caller has finished.
    /// </summary>
    public void UpdateLootUI()
    {
        _lootDirty = true;
    }

    private void RedrawLoot()
    {
        if (GameSystem.Instance == null)
        {
            return;
        }

        // Valuables carried out of the house fill the first icons, then the ones a thief has
        // picked up, then the safe ones.
        int taken = GameSystem.Instance.ValuablesTaken;
        int carried = CountCarriedLoot();
        for (int i = 0; i < _lootIcons.Length; i++)
        {
            if (i < taken)
            {
                _lootIcons[i].sprite = _lootTakenSprite;
            }
            else if (i < taken + carried)
            {
                _lootIcons[i].sprite = _lootCarriedSprite;
            }
            else
            {
                _lootIcons[i].sprite = _lootSafeSprite;
            }
        }
    }

    /// <summary>
    /// A route moves back to the free list when its thief is knocked out, so both lists are read.
    /// </summary>
    private static int CountCarriedLoot()
    {
        int carried = 0;
        foreach (Room room in NPCManager.usedRoutes)
        {
            if (room.LootCollected && !room.LootRemovedFromHouse)
            {
                carried++;
            }
        }
        foreach (Room room in NPCManager.routes)
        {
            if (room.LootCollected && !room.LootRemovedFromHouse)
            {
                carried++;
            }
        }
        return carried;
    }

    /// <summary>
    /// Blinks the alert that a thief has taken a valuable. A new theft restarts the blinking.
    /// </summary>
    public void FlashItemTakenAlert()
    {
        // Coroutines cannot start on an inactive object, e.g. after the round has ended.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (_alertCoroutine != null)
        {
            StopCoroutine(_alertCoroutine);
        }
        _alertCoroutine = StartCoroutine(FlashItemTakenAlertCo());
    }

    IEnumerator FlashItemTakenAlertCo()
    {
        // Three blinks of a quarter second on and off, in real time so the slow motion of hack
        // mode does not stretch them.
        for (int i = 0; i < 3; i++)
        {
            _itemTakenAlert.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.25f);
            _itemTakenAlert.gameObject.SetActive(false);
            yield return new WaitForSecondsRealtime(0.25f);
        }
        _alertCoroutine = null;
    }

    /// <summary>
    /// The cleaning panel shows the cleaned percentage and the seconds left of the final phase.
    /// </summary>
    public void ShowDirtUI(bool show)
    {
        _dirtPanel.SetActive(show);
        if (show)
        {
            UpdateDirtPercentage();
            UpdateDirtCountdown();
        }
    }

    public void UpdateDirtPercentage()
    {
        float cleaned = GameSystem.Instance.CleanedPercentage;
        // With no dirt left when the final phase starts, the dirt half divides 0 by 0; that shows
        // as 0 rather than a meaningless number.
        if (float.IsNaN(cleaned))
        {
            cleaned = 0;
        }
        // Whole percent, rounded down, so 100% shows only once cleaning is really complete.
        _dirtPercentage.text = string.Format(LocalizationManager.GetTranslation("GAME_CLEANED"), (int)Mathf.Clamp(cleaned, 0f, 100f));
    }

    /// <summary>
    /// Re-reads every label in the current language; PauseMenuUI calls it after a language change.
    /// </summary>
    public void RefreshText()
    {
        for (int i = 0; i < _promptLabels.Length && i < PromptTerms.Length; i++)
        {
            _promptLabels[i].text = LocalizationManager.GetTranslation(PromptTerms[i]);
        }

        _holdLabel.text = LocalizationManager.GetTranslation("GAME_ACTION_HOLD_OUT");
        _sprintLabel.text = LocalizationManager.GetTranslation("GAME_ACTION_SPRINT");
        _ramLabel.text = LocalizationManager.GetTranslation("GAME_ACTION_RAM");
        _lootTitle.text = LocalizationManager.GetTranslation("GAME_VALUABLES");
        _itemTakenAlert.text = LocalizationManager.GetTranslation("GAME_VALUABLE_STOLEN");
        _dirtTitle.text = LocalizationManager.GetTranslation("GAME_CLEAN_UP");
        _movementTutorialLabel.text = LocalizationManager.GetTranslation("GAME_TUTORIAL_MOVE");

        RefreshGifLabel();

        if (_dirtPanel.activeSelf && GameSystem.Instance != null)
        {
            UpdateDirtPercentage();
        }
    }

    /// <summary>
    /// The same text the settings menu writes: the record key, then the clip length in seconds. A
    /// length of 0 means recording is off, and the label is hidden.
    /// </summary>
    private void RefreshGifLabel()
    {
        if (PauseMenuUI.Instance == null)
        {
            return;
        }

        int gifLength = PauseMenuUI.Instance.GifLength;
        string recordText = LocalizationManager.GetTranslation("GAME_ACTION_RECORD_GIF");
        string durationText = LocalizationManager.GetTranslation("GAME_ACTION_GIF_DURATION");
        GifLabel.text = string.Format(recordText + "\n" + durationText, gifLength);
        GifLabel.enabled = gifLength != 0;
    }
}
