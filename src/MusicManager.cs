/*
 * A single persistent manager starts every song at zero volume in Awake. Each frame it fades their
 * volumes toward 0 or 1 goals set by menu state, thief threat, the roombo charge and the cleaning
 * phase. The death and end coroutines set crossFadingMusic while a sting plays. Update then zeroes
 * the chase, roombo, gameplay and win layers and leaves the menu volume alone. KillSnapshot moves
 * the mixer to KillSnap and returns it to baseSnap after a wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour {
    [Header("Stings")]
    public ZMusic CleaningEnding;
    public ZObject DeathSting;
    public ZObject ChargeSting;
    [Header("Songs")]
    public ZMusic MenuSong;
    public ZMusic WinSong;
    public ZMusic GameplaySong;
    public ZMusic RoomboSong;
    public ZMusic CleanUpSong;
    public ZMusic ChaseSong;

    public ZMusicHandle gameplayHandle;
    public ZMusicHandle winHandle;
    public ZMusicHandle menuHandle;
    public ZMusicHandle RoomboHandle;
    public ZMusicHandle ChaseHandle;

    public int ChaseCount;
    public bool FullRoombo;

    public static MusicManager Instance;

    public UnityEngine.Audio.AudioMixerSnapshot baseSnap;
    public UnityEngine.Audio.AudioMixerSnapshot KillSnap;

    [Header("Realtime Goals")]
    public bool isMenu = false;
    public int chaseGoal = 0;
    public int roomboGoal = 0;
    public int musicGoal = 0;
    public int menuGoal = 0;
    public int winGoal = 0;

    private ZHandle cleaningHandle;
    public bool crossFadingMusic;

    private void Awake()
    {
        // A second copy destroys its own object, so the first one, kept across scene loads, stays
        // Instance.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
        Debug.Log("music manager created");

        // Every song starts silent here, so Update can bring it in or out by changing Volume
        // alone.
        RoomboHandle = RoomboSong.Play(false);
        RoomboHandle.Volume = 0;

        ChaseHandle = ChaseSong.Play(false);
        ChaseHandle.Volume = 0;

        menuHandle = MenuSong.Play(false);
        menuHandle.Volume = 0;

        gameplayHandle = GameplaySong.Play(false);
        gameplayHandle.Volume = 0;

        winHandle = WinSong.Play(false);
        winHandle.Volume = 0;

        cleaningHandle = CleanUpSong.Play(false);
        cleaningHandle.Volume = 0;
    }

    public void KillSnapshot(float transition, float waitTime)
    {
        KillSnap.TransitionTo(transition);
        StartCoroutine(ReturnToNormal(waitTime));
    }

    IEnumerator ReturnToNormal(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // The fade back to the base mixer snapshot always takes 0.15 seconds, whatever transition
        // time KillSnapshot was given.
        baseSnap.TransitionTo(0.15f);
    }

    public void StartCleanUp(bool Delay)
    {
        // Starting clean-up clears FullRoombo, so roomboGoal falls to 0 on the next Update.
        RoomboState(false);

        if (!Delay)
        {
            cleaningHandle.Play();
            cleaningHandle.Volume = 1;
        }
        else
        {
            StartCoroutine(CleanDelay());
        }
    }

    IEnumerator CleanDelay()
    {
        yield return new WaitForSeconds(2.25f);

        cleaningHandle.Play();
        cleaningHandle.Volume = 1;
    }

    public void PlayerDie()
    {
        StartCoroutine(DeathToMenu());
    }

    IEnumerator DeathToMenu()
    {
        crossFadingMusic = true;

        DeathSting.Play();

        yield return new WaitForSeconds(2);

        // Menu volume is not set here; once the flag clears, Update lerps it toward menuGoal.
        menuHandle.Play();
        crossFadingMusic = false;
    }

    public void EndCleaning()
    {
        StartCoroutine(CrossFadeToMenu());
    }

    IEnumerator CrossFadeToMenu()
    {
        crossFadingMusic = true;

        CleaningEnding.Play(false);

        yield return new WaitForSeconds(3.15f);

        winHandle.Play();
        // The win track is forced to full volume. After the flag clears, Update fades it toward
        // winGoal again.
        winHandle.Volume = 1;
        crossFadingMusic = false;
    }

    void Update()
    {
        bool cleaning = false;
        // Any display other than InGame counts as menu, and so does a missing GameUI.
        isMenu = GameUI.Instance == null || GameUI.Instance.CurrentMenuDisplay != GameUI.MenuDisplay.InGame;
        // Without a GameSystem, cleaning and win stay off.
        bool isStart = GameSystem.Instance == null;
        if (!isStart)
        {
            cleaning = GameSystem.Instance.IsFinalCleaningPhase;
        }

        ChaseCount = 0;
        // Threat values are summed, and any positive total counts as a chase.
        foreach (var threat in NPCManager.ThiefThreat)
        {
            ChaseCount += threat;
        }

        chaseGoal = ChaseCount > 0 ? 1 : 0;
        // The roombo layer plays only when charged and no chase runs, and gameplay music is the
        // opposite of chase. For example, ChaseCount 2 gives chase 1, roombo 0 and music 0.
        roomboGoal = FullRoombo ? (chaseGoal < 1 ? 1 : 0) : 0;
        menuGoal = isMenu ? 1 : 0;
        musicGoal = chaseGoal < 1 ? 1 : 0;

        if (!cleaning)
        {
            cleaningHandle.Volume = 0;
        }

        // active Override tree
        if (isMenu)
        {
            // The menu overrides chase, roombo, music and cleaning. Cleaning, checked only outside
            // the menu, overrides menu, chase and music but keeps roomboGoal.
            musicGoal = 0;
            chaseGoal = 0;
            roomboGoal = 0;
            cleaningHandle.Volume = 0;
        }
        else if (cleaning)
        {
            menuGoal = 0;
            chaseGoal = 0;
            musicGoal = 0;
        }

        if (!isStart)
        {
            // The win track plays only on a menu while the game is not over, and it then takes
            // over from the menu track.
            winGoal = menuGoal > 0 ? (GameSystem.Instance.GameOver ? 0 : 1) : 0;
        }
        else
        {
            winGoal = 0;
        }

        if (winGoal > 0)
        {
            menuGoal = 0;
        }

        // Scaling Lerp by deltaTime gives a smooth approach. At 60 fps, a rate of 4 closes about
        // 6.7% of the remaining gap each frame.
        ChaseHandle.Volume = Mathf.Lerp(ChaseHandle.Volume, chaseGoal, Time.deltaTime * 4.0f);
        RoomboHandle.Volume = Mathf.Lerp(RoomboHandle.Volume, roomboGoal, Time.deltaTime * 2.0f);

        if (!crossFadingMusic)
        {

            gameplayHandle.Volume = Mathf.Lerp(gameplayHandle.Volume, musicGoal, Time.deltaTime * 2.0f);
            menuHandle.Volume     = Mathf.Lerp(menuHandle.Volume,     menuGoal,  Time.deltaTime * 4.0f);

            if (winHandle != null)
            {
                winHandle.Volume = Mathf.Lerp(winHandle.Volume, winGoal, Time.deltaTime * 4.0f);
            }
        }
        else
        {
            // The chase and roombo lerps above are overwritten here, so they stay silent through a
            // crossfade.
            ChaseHandle.Volume  = 0;
            RoomboHandle.Volume = 0;

            gameplayHandle.Volume = 0;
            winHandle.Volume      = 0;
        }
    }

    public void RoomboState(bool enabled)
    {
        // Enabling is ignored during final cleaning. A repeat enable returns early, so ChargeSting
        // plays only when the charge first becomes full. Any call with false clears it.
        if (enabled && !GameSystem.Instance.IsFinalCleaningPhase)
        {
            if (enabled == FullRoombo)
            {
                return;
            }
            FullRoombo = true;
            ChargeSting.Play2D(1f, 1f);
        }
        else
        {
            FullRoombo = false;
        }
    }

    public void StartGame()
    {
        gameplayHandle.Volume = 1;
        gameplayHandle.Play();
    }
}
