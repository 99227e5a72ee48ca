/*
 * Runs a level. It loads the UI and patrol scenes, schedules and spawns thieves, tracks dirt,
 * traps and valuables, passes sounds to nearby thieves, switches room cameras and ends the round.
 * Awake fills the sound-wave pool and loads scenes. The Start coroutine then begins the round and,
 * after fixed waits, spawns MinEnemies thieves in rooms it picked earlier. The round ends either
 * through ThiefEscaped, which loses once no live NPC is left and every valuable is taken, or
 * through the timed final cleaning phase started by CheckWin or ThiefEscaped. Dirt counters feed
 * CleanedPercentage, whose base changes when the final phase begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using MEC;

public class GameSystem : MonoBehaviour
{
    public static GameSystem Instance;
    public LevelConfig LevelConfig;

    public GameObject ThiefPrefab;

    public bool GameOver;

    // Index 0 - 10 Camera feeds
    [HideInInspector]
    public List<Camera> RoomCameras = new List<Camera>();
    Coroutine _cameraShutdownCo;

    // Thieves

    [SerializeField] private float _thiefSpawnWaitMin = 0.5f;
    [SerializeField] private float _thiefSpawnWaitMax = 2.5f;

    [Header("Thieves")]
    public ZObject BreakingInSound;

    private ZHandle breakingHandle;

    Room[] spawns;

    /// <summary>
    /// Reads the current level's thief count from LevelConfig, whose list is 0-based while
    /// CurrentLevel is 1-based: level 2 gives index 1 and needs at least 2 entries. Without a
    /// GameUI instance, index 0 is used. Without a config or a matching entry, it falls back to 3.
    /// </summary>
    public int MinEnemies
    {
        get
        {
            int lvl = GameUI.Instance == null ? 0 : GameUI.CurrentLevel - 1;
            if (LevelConfig != null && LevelConfig.Levels.Count >= lvl + 1)
            {

                return LevelConfig.Levels[lvl].Thieves;
            }

            return 3;
        }
    }

    public bool NextLevelAvailable
    {
        get
        {

            // Uses CurrentLevel without subtracting 1, so it checks for the entry after the
            // current one: at level 3 it needs at least 4 entries.
            int lvl = GameUI.Instance == null ? 0 : GameUI.CurrentLevel ;
            if (LevelConfig != null && LevelConfig.Levels.Count >= lvl + 1)
            {
                return true;
            }
            return false;
        }
    }
    // Sound Detection
    [Header("Sound Master")]
    public LayerMask SoundMask;
    private Ray newSoundRay;
    private RaycastHit[] soundHits;
    public ParticleSystem soundVis;
    ParticleSystem[] soundWaves;
    public int SoundsPerFrame;

    // Dirt & Cleaning
    public bool IsFinalCleaningPhase { get; private set; }
    public float FinalCountdown { get; private set; }
    public int NumThievesEscaped { get; private set; }
    public Camera CurrentlyActiveCamera { get; private set; }

    public int DirtOverallAmt { get; private set; } // never decreases, used for initial calculation
    public int DirtAmt { get; private set; }
    public int DirtCleaned { get; private set; }
    private float DirtPercentage
    {
        get
        {
            // Outside the final phase, this is the share of all dirt ever added that has been
            // removed: 10 added and 4 left gives 60.
            if (!IsFinalCleaningPhase)
                return ((float)(DirtOverallAmt - DirtAmt) / (float)DirtOverallAmt) * 100;

            // In the final phase the base is the dirt left at its start; with none left it is all
            // clean.
            return DirtAmt == 0 ? 100f : ((float)DirtCleaned / (float)DirtAmt) * 100f;
        }
    }

    public float CleanedPercentage
    {
        get
        {
            // Weights the dirt percentage and BloodMaster's clean percentage equally: 80 and 60
            // give 70. The final phase runs until this reaches 100.
            return (DirtPercentage + BloodMaster.Instance.PercentClean) * 0.5f;
        }
    }

    public int InitialThieves { get; private set; }
    public int TrapsActivated { get; set; }
    public int TrapsSuccessful { get; set; }
    public int ValuablesInitial { get; set; }
    public int ValuablesTaken { get; set; }

    public void IncrementDirt()
    {
        DirtOverallAmt++;
        DirtAmt++;
    }
    public void CleanUpDirt()
    {
        // Before the final phase, cleaning lowers the remaining dirt. During it, DirtAmt stays
        // fixed as the base while DirtCleaned counts up against it and refreshes the dirt display.
        if (!IsFinalCleaningPhase)
        {
            DirtAmt--;
        }
        else
        {
            DirtCleaned++;
            InGameUI.Instance.UpdateDirtPercentage();
        }
    }

    [Header("Bonus Levels")]
    public GameObject BonusKnivesContainer;
    [SerializeField] private GameObject _knifePrefab;

    public static bool SpawnKnivesOnKill = false;
    private bool _loadedGameUi = false;


    private void OnValidate()
    {
        // Keeps the spawn gap range usable in the editor: the minimum is at least 0.1 and the
        // maximum at least 0.1 above it, so 0.05 and 0.15 become 0.1 and 0.2.
        _thiefSpawnWaitMin = Mathf.Max(_thiefSpawnWaitMin, 0.1f);
        _thiefSpawnWaitMax = Mathf.Max(_thiefSpawnWaitMin + 0.1f, _thiefSpawnWaitMax);
    }

    void Awake()
    {
        Instance = this;

        // Pools ten sound-wave particle copies under this object, which CreateSound reuses by
        // position in the frame.
        soundWaves = new ParticleSystem[10];
        for (int i = 0; i < soundWaves.Length; i++)
        {
            soundWaves[i] = Instantiate(soundVis, transform);
        }

        // Loads the UI scene additively only when none is present, and records this so Start can
        // wait the frame the load needs.
        if (GameUI.Instance == null)
        {
            SceneManager.LoadScene("UI", LoadSceneMode.Additive);
            _loadedGameUi = true;
        }

        SceneManager.LoadScene("Patrols", LoadSceneMode.Additive);

        // Level 7 shows the bonus knives container.
        if (GameUI.CurrentLevel == 7)
        {
            BonusKnivesContainer.SetActive(true);
        }


    }

    IEnumerator Start()
    {
        // The UI scene loaded in Awake is there a frame later.
        if (_loadedGameUi) yield return null;

        GameUI.Instance.ChangeMenu(GameUI.MenuDisplay.InGame);
        GameUI.Instance.EnableGameOverVisuals(false, true);

        MusicManager.Instance.StartGame();

        InGameUI.Instance.StartRound();

        yield return null;

        InGameUI.Instance.InitLoot();

        yield return new WaitForSeconds(3f);

        // Each thief gets a random gap between the spawn bounds and a route room. SpawnedOn is
        // told the gap before the thief exists, and the thieves start appearing 10 seconds later.
        float[] delay = new float[MinEnemies];
        spawns = new Room[MinEnemies];

        // start spawn alarms
        for (int i = 0; i < MinEnemies; i++)
        {
            delay[i] = Random.Range(_thiefSpawnWaitMin, _thiefSpawnWaitMax);
            spawns[i] = NPCManager.GetRoute();
            spawns[i].SpawnedOn(delay[i], true);
        }

        yield return new WaitForSeconds(10f);

        // SpawnThief
        for (int i = 0; i < MinEnemies; i++)
        {
            SpawnThief(i);

            // No wait follows the last thief. With 3 thieves and gaps of 1, 2 and 0.5 seconds,
            // they appear at 0, 1 and 3 seconds.
            if (i < MinEnemies - 1)
            {
                yield return new WaitForSeconds(delay[i]);
            }
        }
    }

    void Update()
    {
        if (PauseMenuUI.Instance.Paused)
        {
            return;
        }

        SoundsPerFrame = 0;

        // In debug builds, holding K runs the game at 10 times speed and skips the clamp below;
        // holding L sets the speed back to 1.
        if (Debug.isDebugBuild)
        {
            if (Input.GetKey(KeyCode.K))
            { //fast forward
                Time.timeScale = 10f;
                return;
            }
            else if (Input.GetKey(KeyCode.L))
            { // reset
                Time.timeScale = 1f;
                return;
            }
        }

        // The physics step is scaled with timeScale so fixed updates stay at 60 per real second;
        // at timeScale 0.3 the step becomes 0.005.
        Time.fixedDeltaTime = (1f / 60f) * Time.timeScale;

        // Clamping runs after the step is set, so on the frame a fast-forward is released the step
        // is still 10/60, and the next frame is back at 1.
        Time.timeScale = Mathf.Clamp(Time.timeScale, 0f, 1f);
    }

    public void SpawnKnife(Vector3 pos)
    {
        // Drops three knives through an MEC coroutine, 0.25 seconds apart, each 1 to 2 units above
        // the position with a random rotation.
        Timing.RunCoroutine(SpawnKnivesCo(3, pos));
    }

    private IEnumerator<float> SpawnKnivesCo(int num, Vector3 pos)
    {
        for (int i = 0; i < num; i++)
        {
            Instantiate(_knifePrefab, pos + Vector3.up * (1f + Random.value), Random.rotation);

            yield return Timing.WaitForSeconds(0.25f);
        }
    }

    // End Game

    public void CheckWin()
    {
        StartCoroutine(CheckWinCo());
    }

    private IEnumerator CheckWinCo()
    {
        // Waits 7 seconds, then starts the final phase without the music delay flag.
        yield return new WaitForSeconds(7);

        FinalCleaningPhase(false);
    }

    public void FinalCleaningPhase(bool delay)
    {
        // Only the first call starts the phase. The coroutine sets IsFinalCleaningPhase before its
        // first yield, so a second call in the same frame also returns early.
        if (IsFinalCleaningPhase)
            return;

        StartCoroutine(FinalCleaningPhaseCo(delay));
    }

    private IEnumerator FinalCleaningPhaseCo(bool delay)
    {

        MusicManager.Instance.StartCleanUp(delay);

        // Energy is emptied and BloodMaster sets its win percentage before the flag flips. The
        // flip switches DirtPercentage to counting against the dirt left at this point.
        Player.Instance._energyPercentage = 0f;

        BloodMaster.Instance.SetWinPercent();

        IsFinalCleaningPhase = true;
        // The player gets 59 seconds of scaled time. The loop ends when the countdown drops below
        // zero or CleanedPercentage reaches 100.
        FinalCountdown = 59;

        InGameUI.Instance.ShowDirtUI(true);

        while (FinalCountdown >= 0 && Instance.CleanedPercentage < 100)
        {
            FinalCountdown -= Time.deltaTime;

            yield return null;
        }


        MusicManager.Instance.EndCleaning();
        // Either way the round ends through GameOver(true), unlike the false call used for the
        // loss in ThiefEscaped.
        GameUI.Instance.GameOver(true);
    }

    private void SpawnThief(int index)
    {
        // Uses the room chosen in Start at the same index, registers the thief as a live NPC and
        // counts it in InitialThieves.
        Room spawn = spawns[index];

        spawn.Spawn.GetComponent<Spawner>().FinalSpawn();
        Thief newThief = Instantiate(ThiefPrefab, Vector3.zero, transform.rotation).GetComponent<Thief>();
        newThief.Init(spawn);
        NPCManager.liveNPCs.Add(newThief);
        InitialThieves++;

        // Prevent infinite loop on destination
        newThief.GetComponent<NavMeshAgent>().avoidancePriority = Random.Range(0, 100);
    }
    public void ThiefEscaped()
    {
        NumThievesEscaped++;


        // The round is decided only once no live NPC remains. With every valuable taken it is
        // lost, otherwise the final phase starts with its delay flag. With no valuables at all, 0
        // >= 0 also counts as a loss.
        if (NPCManager.liveNPCs.Count <= 0)
        {
            if (ValuablesTaken >= ValuablesInitial)
            {
                // Lose
                GameOver = true;
                GameUI.Instance.GameOver(false);
            }
            else
            {
                FinalCleaningPhase(true);
            }

        }
    }
    public void LockSound(SoundAction handle, float dur)
    {
        // The lock is cleared by FrequencyDelay after dur seconds of scaled time.
        handle.frequencyLock = true;

        StartCoroutine(FrequencyDelay(handle, dur));
    }
    private IEnumerator FrequencyDelay(SoundAction handle, float dur)
    {
        yield return new WaitForSeconds(dur);

        handle.frequencyLock = false;
    }

    // End Sound
    public void CreateSound(Vector3 origin, float radius, float volume = 1.0f, GameObject _root = null)
    {
        int iters = 0;

        newSoundRay = new Ray(origin, origin);
        soundHits = Physics.SphereCastAll(newSoundRay, radius, 0, SoundMask);

        // At most 10 sounds per frame are visualised; SoundsPerFrame indexes the pool and is reset
        // each Update that is not paused. Later sounds are still heard.
        if (SoundsPerFrame < soundWaves.Length)
        {
            soundWaves[SoundsPerFrame].transform.position = origin;
            soundWaves[SoundsPerFrame].startSize = radius;


            if (!IsFinalCleaningPhase)
            {
                soundWaves[SoundsPerFrame].Play();
            }
        }


        SoundsPerFrame++;

        // The visualisation and the counter above run even when nothing is hit.
        if (soundHits.Length == 0)
            return;

        foreach (RaycastHit hit in soundHits)
        {
            if (hit.rigidbody.gameObject == _root) // prevent cyclical behaviour for the creator
                continue;

            // At most three hits other than the creator reach HearSound: the check comes before
            // the count, so the fourth such hit returns.
            if (iters > 2)
                return;

            iters++;

            Thief thief = hit.rigidbody.GetComponent<Thief>();
            Vector3 soundOrigin = origin;

            // When the thief's playerHidden flag is set, the sound origin is snapped to the
            // navmesh within 2 units using area mask 1, falling back to the hit body's position.
            if (thief.playerHidden)
            {
                NavMeshHit res;
                if (NavMesh.SamplePosition(origin, out res, 2f, 1))
                {
                    soundOrigin = res.position;
                }
                else
                {
                    soundOrigin = hit.transform.position;
                }
            }

            // Volume is scaled by 100, so the default 1.0 becomes 100.
            thief.HearSound(volume * 100f, soundOrigin);
        }
    }

    public Camera SelectCamera(int camIndex)
    {
        // Switches off the current feed, enables the camera at the index and records it. List
        // indexing throws for an index outside RoomCameras.
        DeactivateCurrentCamera();

        CurrentlyActiveCamera = RoomCameras[camIndex];
        CurrentlyActiveCamera.enabled = true;

        return RoomCameras[camIndex];
    }

    public void DeactivateCurrentCamera()
    {
        if (CurrentlyActiveCamera != null)
        {
            CurrentlyActiveCamera.enabled = false;
        }
    }
    public void RotateCamera(float inc)
    {
        if (CurrentlyActiveCamera != null)
            CurrentlyActiveCamera.transform.Rotate(Vector3.up, inc);
    }

    public void ActivateClosestCamera(Vector3 targetPos)
    {
        // After game over this only disables every room camera.
        if (GameOver)
        {
            foreach (Camera c in RoomCameras)
            {
                c.enabled = false;
            }
            return;
        }
        int cameraIndex = 0;

        // Linear scan for the nearest camera; on equal distances the lower index is kept.
        for (int i = 0; i < RoomCameras.Count; i++)
        {
            if (Vector3.Distance(RoomCameras[i].transform.position, targetPos) <
                Vector3.Distance(RoomCameras[cameraIndex].transform.position, targetPos))
            {
                cameraIndex = i;
            }
        }

        Camera cam = SelectCamera(cameraIndex);
        // Each activation replaces the pending shutdown with its own, 5 seconds later, so a
        // camera activated again is not switched off early.
        if (_cameraShutdownCo != null)
            StopCoroutine(_cameraShutdownCo);
        _cameraShutdownCo = StartCoroutine(CameraShutdownCo(cam));
    }

    IEnumerator CameraShutdownCo(Camera cam)
    {
        yield return new WaitForSeconds(5);
        // Disables the given camera after 5 seconds, though CurrentlyActiveCamera still refers to
        // it.
        cam.enabled = false;
    }
}
