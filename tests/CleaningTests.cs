// Cleaning and the end of a round: dirt, blood coverage, the final cleaning phase, the game-over screen.
using System.Linq;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts a round through Play.StartCleaningRound, which begins with three mud
    /// prints. It then reads GameSystem, Player, BloodMaster and the game-over screen.
    /// </summary>
    public class CleaningTests : GameTest
    {
        [Fact]
        public void MudPrintsAndGibsAreCleanedUpCountedAndGiveEnergy()
        {
            Assert.True(Play.StartCleaningRound());
            var game = GameSystem.Instance;
            // DirtAmt drops as dirt is cleaned, while DirtOverallAmt only grows: after one mud
            // print is cleaned they read (2, 3).
            Assert.Equal((3, 3), (game.DirtAmt, game.DirtOverallAmt));
            Assert.True(Play.CleanNearestMud() == null);
            Assert.Equal(2, game.DirtAmt);
            Assert.Contains(AudioHost.Played, p => p.clip.StartsWith("CleanMud"));
            Assert.True(Player.Instance.CleaningParticle.isPlaying);

            // A thief's gib, as Thief.Gib takes it from the pool and puts it by the vacuum, falls to the floor and counts
            // as dirt until the vacuum drives over it.
            var gib = PoolController.GetFromPool(game.ThiefPrefab.GetComponent<Thief>().Gibs).GetComponent<Dirt>();
            gib.transform.position = Player.Instance.transform.position + new Vector3(-1f, 0.25f, 0f);
            // The gib taken from the pool adds one to both counts, so (2, 3) becomes (3, 4).
            Assert.Equal((3, 4), (game.DirtAmt, game.DirtOverallAmt));
            Engine.RunSeconds(1f);
            var landed = gib.transform.position;
            // After a second of falling, the gib rests just above the floor.
            Assert.InRange(landed.y, 0.07f, 0.09f);
            Play.SteerOnto(() => landed);
            Assert.False(gib.gameObject.activeSelf);
            Assert.Equal(2, game.DirtAmt);
            // Energy reads 0.1 once the mud print and the gib have both been cleaned.
            Assert.Equal(0.1f, Player.Instance._energyPercentage, 3);
            // Cleaned, it went back to the pool: the next gib is the same one, and dirt again.
            Assert.Same(gib, PoolController.GetFromPool(game.ThiefPrefab.GetComponent<Thief>().Gibs).GetComponent<Dirt>());
            // Fetched again, the same gib counts as new dirt, so DirtOverallAmt climbs to 5 even
            // though it is one object.
            Assert.Equal((3, 5), (game.DirtAmt, game.DirtOverallAmt));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void WithAllDirtCleanedBeforeTheCleanUpTheRoundEndsFullyClean()
        {
            Assert.True(Play.StartCleaningRound());
            for (int i = 0; i < 3; i++) Play.CleanNearestMud();
            Assert.Equal(0, GameSystem.Instance.DirtAmt);
            // What the game calls once the last thief is stopped.
            GameSystem.Instance.FinalCleaningPhase(false);
            // The game-over screen must appear within 5 s of the cleanup phase starting.
            Assert.True(Engine.RunUntil(() => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver, 5f));
            Assert.Equal(100f, GameSystem.Instance.CleanedPercentage);
            // Space skips the line-by-line reveal, so after 2 s the score text ends with the
            // cleaned line.
            Engine.TapKey(KeyCode.Space);
            Engine.RunSeconds(2f);
            Assert.EndsWith("Cleaned: 100%", Play.ScreenText("_scoreText"));
        }

        [Fact]
        public void BloodCoverageIsReadBackFromTheKernelsGroupSumsAndCleaningItGivesEnergy()
        {
            Assert.True(Play.StartCleaningRound());
            var spot = Player.Instance.transform.position + new Vector3(-2f, 0f, -1f);
            Play.Stains.AddRange(Enumerable.Repeat(spot, 8));
            Engine.RunSeconds(0.2f);
            Assert.Equal(100f, BloodMaster.Instance.PercentClean);   // nothing is measured until the vacuum moves

            RewiredInput.SetButton("MoveForwardButton", true);
            Engine.RunSeconds(0.3f);
            RewiredInput.SetButton("MoveForwardButton", false);
            Engine.RunSeconds(0.2f);
            var shader = BloodMaster.Instance.shader;
            // One dispatch was made, of kernel 0 with 8 x 1 x 1 thread groups, after the vacuum
            // had moved.
            Assert.Equal((0, 8, 1, 1), RenderHost.LastDispatch(shader));
            // Worked value: 8 * 25 / 32768 ≈ 0.0061, so PercentClean is expected at (1 - 0.0061 /
            // 0.55) * 100 ≈ 98.89.
            float covered = 8 * 25f / (512 * 512 / 8);
            Assert.Equal((1f - covered / 0.55f) * 100f, BloodMaster.Instance.PercentClean, 2);

            Play.SteerOnto(() => spot);
            Engine.RunSeconds(0.2f);
            Assert.Empty(Play.Stains);
            Assert.Equal(100f, BloodMaster.Instance.PercentClean);
            // Cleaning the stains gives energy equal to the covered fraction as a percentage,
            // about 0.61.
            Assert.Equal(covered * 100f, Player.Instance._energyPercentage, 3);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void EatingTheLastThiefStartsTheCleanUpWhichEndsInAWinAtFullyClean()
        {
            Assert.True(Play.StartCleaningRound());
            var game = GameSystem.Instance;
            Assert.True(Play.StopAllThieves());
            // Right after the last thief is stopped, the cleanup countdown reads between 50 and 59
            // s.
            Assert.InRange(game.FinalCountdown, 50f, 59f);
            Assert.Contains(AudioHost.Played, p => p.clip.StartsWith("CleanUpSong"));
            Assert.True(Engine.GetField<GameObject>(Engine.Live<InGameUI>()[0], "_dirtPanel").activeSelf);

            Play.CleanUp();
            // CleanUp finishes before the countdown runs out, so the win comes from reaching 100%
            // clean.
            Assert.True(game.FinalCountdown > 0f);
            Assert.Equal(100f, game.CleanedPercentage);
            Assert.Equal(GameUI.MenuDisplay.GameOver, GameUI.Instance.CurrentMenuDisplay);
            Assert.Equal("Level 1 complete!", Play.ScreenText("_winText"));
            Assert.Equal("S+", Play.ScreenText("_rankText"));
            Engine.RunSeconds(3f);
            // The next-level button is shown once the screen has run for 3 s.
            Assert.True(Engine.GetField<GameObject>(Engine.Live<GameOverUI>()[0], "_nextLevelButton").activeSelf);
            Play.ReloadPrefs();
            // LevelProgress is saved as 2, and BestRank_Level1 is saved as 100 for the S+ rank.
            Assert.Equal((2, 100), (PunkPlayerPrefs.GetInt("LevelProgress"), PunkPlayerPrefs.GetInt("BestRank_Level1")));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void AllValuablesTakenLosesWithRankFAndTheScreenRevealsLineByLineUntilAKeySkips()
        {
            Assert.True(Play.StartCleaningRound());
            PunkPlayerPrefs.SetInt("BestRank_Level1", 100);   // as a round won before saved it
            // With no thief stopped, the round fast-forwards until the game-over screen shows,
            // within 30 s.
            Assert.True(Play.FastForward(() => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver, 30f));
            Assert.Equal("Level failed", Play.ScreenText("_winText"));
            Assert.Equal("F", Play.ScreenText("_rankText"));
            // At 0.55 s only the first line has appeared; 0.5 s later a second line has.
            Engine.RunSeconds(0.55f);
            Assert.Equal("Intruders neutralised: 0/2\n", Play.ScreenText("_scoreText"));
            Engine.RunSeconds(0.5f);
            Assert.Equal(2, Play.ScreenText("_scoreText").Count(c => c == '\n'));
            Engine.TapKey(KeyCode.Space);
            Engine.RunSeconds(0.6f);
            // Space reveals all four lines at once: 0 of 2 intruders, 0 of 4 valuables, 0%
            // accuracy and 50% cleaned.
            Assert.Equal("Intruders neutralised: 0/2\nValuables saved: 0/4\nTrap accuracy: 0%\nCleaned: 50%", Play.ScreenText("_scoreText"));
            // A lost round shows only the Replay and MainMenu buttons.
            Assert.Equal(new[] { "Replay", "MainMenu" },
                Engine.GetField<UnityEngine.UI.Button[]>(Engine.Live<GameOverUI>()[0], "_buttons").Where(b => b.gameObject.activeSelf).Select(b => b.name));

            Play.ReloadPrefs();
            Assert.Equal(100, PunkPlayerPrefs.GetInt("BestRank_Level1", -1));   // the best score stays
            // A lost round saves no level progress.
            Assert.False(PunkPlayerPrefs.HasKey("LevelProgress"));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
