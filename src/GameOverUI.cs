/*
 * Runs the end-of-level screen. InitDisplay records progress and unlocks, then CalculateScore
 * turns four percentages into a weighted score and the text lines. It then derives the rank,
 * stores the best score for the level and starts DisplayScore. CalculateScore has to run before
 * the rank and the reveal, because it fills _score and _scoreStrings. DisplayScore hides the
 * buttons, reveals one line per wait and then the rank. A key press or mouse click during the
 * reveal sets _skip, which shows the rest at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;

public class GameOverUI : MonoBehaviour
{
#pragma warning disable 0649 // "never assigned to" warning

    [Header("Modifiable Text Objects")]
    [SerializeField] Text _winText;
    [SerializeField] Text _scoreText;
    [SerializeField] Text _rankText;

    [Header("Buttons")]
    [SerializeField] GameObject _nextLevelButton;
    /// <summary>
    /// Hidden and shown as a group during the reveal; after a loss, entry 1 receives console focus.
    /// </summary>
    [SerializeField] Button[] _buttons;

    /// <summary>
    /// The weights are relative: the score divides by their sum, so equal weights give a plain
    /// average.
    /// </summary>
    [Header("Scoring Weights")]
    [SerializeField, Range(1, 5), Tooltip("Thieves killed vs total")] 
    int _killsWeight = 1;
    [SerializeField, Range(1, 5), Tooltip("Valuables saved")] 
    int _valuablesWeight = 1;
    [SerializeField, Range(1, 5), Tooltip("Traps hit vs activated")] 
    int _trapWeight = 1;
    [SerializeField, Range(1, 5), Tooltip("Clean amount during final phase")] 
    int _cleanlinessWeight = 1;

    [Header("Other")]
    [SerializeField] float _scoringWait = 0.5f;
    /// <summary>
    /// Cleanliness above this fraction of 100 counts as 100 in the score.
    /// </summary>
    [SerializeField, Range(0, 1)] 
    float _cleanlinessBuffer = 0.9f;

#pragma warning restore 0649
    
    int _score = 0;
    bool _skip;

    List<string> _scoreStrings = new List<string>();

    void Update()
    {
        // Presses before the reveal have no effect, because DisplayScore resets _skip when it
        // starts.
        if (Input.anyKeyDown || Input.GetMouseButtonDown(0))
        {
            _skip = true;
        }
    }

    /// <summary>
    /// Thresholds are checked from high to low, so a win with 89 gives "B". A score of 100 or more
    /// gives "S+" and sets the SRank achievement on every call. A loss gives "F" whatever the
    /// score.
    /// </summary>
    public static string GetRank(bool win, int score)
    {
        if (win)
        {
            if (score >= 100)
            {
                AchievementManager.Instance.SetAchievement(Achievement.ID.SRank);
                return "S+";
            }

            if (score >= 90)
            {
                return "A";
            }

            if (score >= 75)
            {
                return "B";
            }

            if (score >= 50)
            {
                return "C";
            }

            return "D";
        }

        return "F";
    }

    public void InitDisplay(bool levelWon)
    {
        _winText.text = levelWon ? string.Format(LocalizationManager.GetTranslation("GAME_LEVEL_COMPLETE"), GameUI.CurrentLevel) : LocalizationManager.GetTranslation("GAME_LEVEL_FAILED");
        GameUI.Instance.EnableGameOverVisuals(on: true, success: levelWon);

        // Runs only when the next level number exceeds the stored progress, that is, on the first
        // win of the furthest level reached.
        if (levelWon && (GameUI.CurrentLevel + 1) > GameUI.LevelProgress)
        {
            // Progress is not saved past the configured number of levels.
            if (GameUI.CurrentLevel < GameSystem.Instance.LevelConfig.Levels.Count)
            {
                GameUI.Instance.SaveLevel(GameUI.CurrentLevel + 1);
            }

            // A first win of level 6 sets the gallery flag and the CompleteAll achievement and
            // saves straight away.
            if (GameUI.CurrentLevel == 6)
            {
                PunkPlayerPrefs.SetInt("GalleryUnlocked", 1);
                AchievementManager.Instance.SetAchievement(Achievement.ID.CompleteAll);
                PunkPlayerPrefs.Save();
            }
        }

        CalculateScore(levelWon);

        _rankText.text = GetRank(levelWon, _score);

        // Keeps the best score for this level; a loss scores 0.
        string bestKey = "BestRank_Level" + GameUI.CurrentLevel;
        // The key is, for example, "BestRank_Level3"; it stores the numeric score, not the rank
        // letter.
        PunkPlayerPrefs.SetInt(bestKey, Mathf.Max(PunkPlayerPrefs.GetInt(bestKey), levelWon ? _score : 0));
        Debug.Log(string.Format("Save score {0}: {1}", bestKey, _score));

        _nextLevelButton.SetActive(levelWon && GameSystem.Instance.NextLevelAvailable);
        
        StartCoroutine(DisplayScore(levelWon));
    }

    void CalculateScore(bool levelWon)
    {
        // Kills are derived as the thieves that are neither alive nor escaped; for example, 10
        // initial, 1 alive and 1 escaped give 8, which is 80%.
        int numKilled = GameSystem.Instance.InitialThieves - NPCManager.liveNPCs.Count - GameSystem.Instance.NumThievesEscaped;
        int percentageKilled = Mathf.CeilToInt(((float)numKilled / (float)GameSystem.Instance.InitialThieves) * 100);

        // A loss counts no valuables as saved.
        int valuablesSaved = levelWon ? GameSystem.Instance.ValuablesInitial - GameSystem.Instance.ValuablesTaken : 0;
        int percentageValuablesSaved = Mathf.CeilToInt(((float)valuablesSaved / (float)GameSystem.Instance.ValuablesInitial) * 100);

        // If no trap was activated, this counts as 100 on a win and 0 on a loss.
        int percentageTrapsSuccess =
            GameSystem.Instance.TrapsActivated == 0
                ? (levelWon ? 100 : 0)
                : Mathf.CeilToInt((float)GameSystem.Instance.TrapsSuccessful / (float)GameSystem.Instance.TrapsActivated * 100);
        
        int percentageCleanliness = Mathf.CeilToInt(GameSystem.Instance.CleanedPercentage);

        // The text lines are built before the cleanliness buffer is applied, so the player sees
        // the cleaned percentage while the score uses the buffered one.
        _scoreStrings.Clear();
        _scoreStrings.Add(string.Format(LocalizationManager.GetTranslation("GAME_INTRUDERS_NEUTRALISED"),
            numKilled, GameSystem.Instance.InitialThieves) + "\n");

        _scoreStrings.Add(string.Format(LocalizationManager.GetTranslation("GAME_VALUABLES_SAVED"),
            valuablesSaved, GameSystem.Instance.ValuablesInitial) + "\n");

        _scoreStrings.Add(string.Format(LocalizationManager.GetTranslation("GAME_TRAP_ACCURACY"),
            percentageTrapsSuccess) + "\n");

        _scoreStrings.Add(string.Format(LocalizationManager.GetTranslation("GAME_CLEANED"),
            percentageCleanliness));
        
        // With a buffer of 0.9, 92 exceeds 90 and becomes 100, while exactly 90 stays 90.
        if (percentageCleanliness > _cleanlinessBuffer * 100)
        {
            percentageCleanliness = 100;
        }

        if (levelWon)
        {
            // The unlock message is added on the level just before GalleryUnlockLevel.
            if (GameUI.CurrentLevel == GalleryUI.GalleryUnlockLevel - 1)
            {
                // Russian uses a literal line followed by the bonus translation; other languages
                // build the message from three keys.
                if (LocalizationManager.CurrentLanguage.Contains("Russian"))
                    _scoreStrings.Add(string.Format("\n\nГалерея разблокирована в главном меню!\n" + LocalizationManager.GetTranslation("GAME_GALLERY_BONUS")));
                else
                    _scoreStrings.Add(string.Format("\n\n" + LocalizationManager.GetTranslation("GAME_GALLERY_UNLOCKED") + " " +  LocalizationManager.GetTranslation("GAME_GALLERY_ACCESS") + "\n" + LocalizationManager.GetTranslation("GAME_GALLERY_BONUS")));
            }

            if (percentageTrapsSuccess >= 90)
            {
                AchievementManager.Instance.SetAchievement(Achievement.ID.Accuracy);
            }

            // Checked after the buffer, so with a lower buffer, say 0.8, a cleaned 85 becomes 100
            // and earns the achievement.
            if (percentageCleanliness >= 90)
            {
                AchievementManager.Instance.SetAchievement(Achievement.ID.FullyClean);
            }
        }

        // The float sum prevents integer division. For example, with all weights 1 and scores 80,
        // 100, 75 and 100, the result is 355 / 4 = 88.75, rounded up to 89.
        float totalWeight = _killsWeight + _valuablesWeight + _trapWeight + _cleanlinessWeight;
        _score = Mathf.CeilToInt((percentageKilled * _killsWeight
                               + percentageValuablesSaved * _valuablesWeight
                               + percentageTrapsSuccess * _trapWeight
                               + percentageCleanliness * _cleanlinessWeight) / totalWeight);
    }

    IEnumerator DisplayScore(bool levelWon)
    {
        ToggleButtons(false);
        // Only a key or click during this reveal skips it.
        _skip = false;
        // The rank stays invisible at scale zero until it is tweened or snapped to full size.
        _rankText.transform.localScale = Vector3.zero;
        _scoreText.text = "";
        var displayWait = new WaitForSeconds(_scoringWait);
        yield return displayWait;

        // Once skipped, the remaining lines are appended without waiting.
        foreach (var scoreString in _scoreStrings)
        {
            _scoreText.text += scoreString;
            if (!_skip)
            {
                yield return displayWait;
            }
        }

        if (!_skip)
        {
            yield return displayWait;
            // Grows the rank to full size over 0.5 seconds with an elastic ease.
            LeanTween.scale(_rankText.gameObject, Vector3.one, 0.5f).setEaseInOutElastic();
        }

        else
        {
            _rankText.transform.localScale = Vector3.one;
        }
        yield return null;

        ToggleButtons(true);
        PunkPlayerPrefs.Save();
        // Applied after ToggleButtons so the next-level button matches the win and availability
        // check.
        _nextLevelButton.SetActive(levelWon && GameSystem.Instance.NextLevelAvailable);
        // on console, set the EventSystem current object to the relevant buttons, so the player can navigate their options
        if (GameUI.UseConsoleNavigation)
        {
            if (levelWon)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_nextLevelButton);
            }
            else
            {
                // After a loss, _buttons[1] gets focus, so the array needs at least two entries.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_buttons[1].gameObject);
            }
        }
    }

    public void ButtonLoadNextLevel()
    {
        // Advances the level before reloading, so the reload plays the next level.
        GameUI.CurrentLevel++;
        GameUI.Instance.ReloadGame();
    }

    public void ButtonReplayLevel()
    {
        GameUI.Instance.ReloadGame();
    }

    public void ButtonLoadMainMenu()
    {
        GameUI.Instance.LoadMainMenu();
    }

    /// <summary>
    /// Sets both visibility and interactivity, so hidden buttons cannot be triggered.
    /// </summary>
    void ToggleButtons(bool enabled)
    {
        foreach (Button b in _buttons)
        {
            b.gameObject.SetActive(enabled);
            b.interactable = enabled;
        }
    }
}
