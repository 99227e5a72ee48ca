// The front end: splash, main menu, level flow.
using Example;
using Stubs;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact drives the game through a scripted helper run, then checks the scenes, menu state
    /// and saved prefs it left. The shared base gives each fact a fresh engine and its own working
    /// folder.
    /// </summary>
    public class FrontEndTests : GameTest
    {
        [Fact]
        public void SplashPlaysThroughToTheMainMenu()
        {
            // Booting must play the splash to its end, unload the splash scene and leave the UI
            // scene loaded with the main menu showing.
            Assert.True(Play.BootToMainMenu());
            Assert.True(global::SplashScreen.SplashCompleted);
            Assert.DoesNotContain("SplashScreen", Engine.LoadedScenes);
            Assert.Contains("UI", Engine.LoadedScenes);
            // A splash watched to the end stores SeenSplash as 1, and the save writes the prefs
            // file into the fact's own current folder.
            Assert.Equal(1, PunkPlayerPrefs.GetInt("SeenSplash", 0));
            Assert.True(System.IO.File.Exists("punkplayerprefs.dat"));
            Assert.Equal(GameUI.MenuDisplay.MainMenu, GameUI.Instance.CurrentMenuDisplay);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    
        [Fact]
        public void AKeyPressedDuringTheSplashSkipsItWithoutSavingSeenSplash()
        {
            // The key must end the splash before three seconds of game time. Unlike a full play,
            // it leaves SeenSplash at its default of 0.
            Assert.True(Play.SkipSplash());
            Assert.True(UnityEngine.Time.time < 3f);
            Assert.Equal(0, PunkPlayerPrefs.GetInt("SeenSplash", 0));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void AKeyPressedWhileTheSplashLoadsTheUISkipsItWithOneUIScene()
        {
            Assert.True(Play.SkipSplashWhileLoading());
            // Skipping while the UI scene is already loading must not start a second load, so
            // exactly one loaded scene is named UI.
            Assert.Single(Engine.LoadedScenes, "UI");
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void LevelSelectIsBoundedByProgressAndStartsTheChosenLevel()
        {
            Assert.True(Play.ChooseLevel());
            // With progress at 3, level 2 lies inside the allowed range and becomes the current
            // level.
            Assert.Equal(3, GameUI.LevelProgress);
            Assert.Equal(2, GameUI.CurrentLevel);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void GalleryOpensOnlyWhenUnlockedAndPagesWithTheActions()
        {
            Assert.True(Play.BrowseGallery());
            // The counter reads page 1 of 5 on opening, and the main menu's gallery button must be
            // interactable because the gallery is unlocked.
            Assert.Equal("1/5", Play.GalleryCounter);
            Assert.True(Engine.GetField<UnityEngine.UI.Button>(Engine.Live<MainMenuUI>()[0], "_galleryButton").interactable);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void CancelSkipsTheIntroVideoAndTheFirstLevelLoads()
        {
            Assert.True(Play.IntroCinematic());
            // The intro video was started, and game time under 15 seconds shows that Cancel cut it
            // short before the first level loaded.
            Assert.Contains(VideoHost.Played, url => url.EndsWith("/roombo-video-streaming.mp4"));
            Assert.True(UnityEngine.Time.time < 15f);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    
        [Fact]
        public void ALevelRegistersItsRoomsBreaksInAndSpawnsItsThieves()
        {
            Assert.True(Play.LevelStart(2));
            Assert.Contains("Patrols", Engine.LoadedScenes);
            Assert.Equal(GameUI.MenuDisplay.InGame, GameUI.Instance.CurrentMenuDisplay);
            // Level 2 registers three valuables and three thieves, and a clip whose name starts
            // with BreakIn plays as the round begins.
            Assert.Equal(3, GameSystem.Instance.ValuablesInitial);
            Assert.Equal(3, GameSystem.Instance.InitialThieves);
            Assert.Contains(AudioHost.Played, p => p.clip.StartsWith("BreakIn"));
        }

        [Fact]
        public void LevelsSevenEightAndNineBringKnivesInvisibleAndSmallFastThieves()
        {
            Assert.True(Play.LevelStart(7));
            // Level 7 turns on the bonus knives and keeps every thief visible. Level 8 turns the
            // knives off again and makes each thief invisible with one health point.
            Assert.True(GameSystem.Instance.BonusKnivesContainer.activeSelf);
            Assert.All(NPCManager.liveNPCs, t => Assert.True(t.Rend.enabled));
            Assert.True(Play.LevelStart(8));
            Assert.False(GameSystem.Instance.BonusKnivesContainer.activeSelf);
            Assert.All(NPCManager.liveNPCs, t => Assert.True(!t.Rend.enabled && t.Health == 1));
            // The thieves' path lines are hidden, not the line prefab they come from.
            Assert.All(NPCManager.liveNPCs, t => Assert.False(Engine.GetField<UnityEngine.LineRenderer>(t.GetComponent<PathVisualisation>(), "path").gameObject.activeSelf));
            // The first thief's prefab path object stays active, even though every thief's own
            // line object is hidden.
            Assert.True(NPCManager.liveNPCs[0].GetComponent<PathVisualisation>().PathVis.activeSelf);
            Assert.True(Play.LevelStart(9));
            // Level 9 halves each thief's scale, so localScale.x is 0.5.
            Assert.All(NPCManager.liveNPCs, t => Assert.Equal(0.5f, t.transform.localScale.x));
        }
    
        [Fact]
        public void ALostRoundOffersNoNextLevelAndReplayReloadsTheLevelAnew()
        {
            Assert.True(Play.LoseAndReplay());
            // Replaying after a loss stays on level 2 and starts over with no live thieves and no
            // valuables taken.
            Assert.Equal(2, GameUI.CurrentLevel);
            Assert.Empty(NPCManager.liveNPCs);
            Assert.Equal(0, GameSystem.Instance.ValuablesTaken);
        }
    
        [Fact]
        public void StartedStraightIntoTheLevelItLoadsThePatrolsAndTheUI()
        {
            Assert.True(Play.StraightIntoLevel());
            // MainLevel is the active scene. The run then waits up to 30 seconds of game time for
            // the first thief to exist.
            Assert.Equal("MainLevel", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The round goes on once the UI is there: the thieves come.
            Assert.True(Engine.RunUntil(() => NPCManager.liveNPCs.Count > 0, 30f));
            Assert.Equal(GameUI.MenuDisplay.InGame, GameUI.Instance.CurrentMenuDisplay);
        }

        [Fact]
        public void TheUISceneLoadedAgainKeepsTheGameUIThatWasThere()
        {
            Assert.True(Play.BootToMainMenu());
            var ui = GameUI.Instance;
            // Loading the UI scene a second time, additively, must not destroy or replace the
            // GameUI that is already running.
            UnityEngine.SceneManagement.SceneManager.LoadScene("UI", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Engine.RunSeconds(0.1f);
            Assert.True(ui != null);
            Assert.Same(ui, GameUI.Instance);
        }
    
        [Fact]
        public void NextLevelFollowsAWinAndMainMenuLeavesTheLevelAndItsRegistries()
        {
            Assert.True(Play.NextLevelThenMenu());
            // Returning to the menu unloads MainLevel and empties the NPC route registry, while
            // level progress stands at 2.
            Assert.DoesNotContain("MainLevel", Engine.LoadedScenes);
            Assert.Equal(GameUI.MenuDisplay.MainMenu, GameUI.Instance.CurrentMenuDisplay);
            Assert.Empty(NPCManager.routes);
            Assert.Equal(2, GameUI.LevelProgress);
        }
    }
}
