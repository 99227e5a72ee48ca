// Play-throughs of cleaning and the end of a round: dirt, blood coverage, the final cleaning phase, and
// the game-over screen with its score, rank and saved progress.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;

namespace Example
{
    public static partial class Play
    {
        // ---- The GPU's part is LevelHost's, the physics' the stand-in's. ----

        public static List<Vector3> Stains => LevelHost.Current.Stains;

        // ---- The player's part. ----

        /// <summary>Boots to the main menu and starts level 1 (Cancel skips the intro video).</summary>
        public static bool StartCleaningRound()
        {
            if (!BootToMainMenu()) return false;
            ClickMenu("_startButton");
            Engine.RunSeconds(1f);
            RewiredInput.TapButton("Cancel");
            bool started = Engine.RunUntil(() => Player.Instance != null && GameSystem.Instance != null, 5f);
            Engine.RunSeconds(1f);
            return started;
        }

        /// <summary>
        /// The game runs as a debug build, and the player holds K, the game's fast-forward (GameSystem: ten times the
        /// time scale), until the condition holds; once K is released the game clamps the time scale back to 1.
        /// </summary>
        public static bool FastForward(Func<bool> until, float maxSeconds)
        {
            Engine.DebugBuild = true;
            Engine.PressKey(KeyCode.K);
            bool reached = Engine.RunUntil(until, maxSeconds);
            Engine.ReleaseKey(KeyCode.K);
            Engine.Step();
            return reached;
        }

        static bool RoundOver => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver;

        /// <summary>Steers the vacuum with the rotate buttons and drives it forward until it is over the target (or the round is over).</summary>
        public static bool SteerOnto(Func<Vector3> target, float maxSeconds = 10f, float arrival = 0.15f)
        {
            var vacuum = Player.Instance.transform;
            bool arrived = Engine.RunUntil(() =>
            {
                var to = LevelHost.OnFloor(target() - vacuum.position);
                float angle = Mathf.DeltaAngle(vacuum.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
                RewiredInput.SetButton("RotateRightButton", angle > 8f);
                RewiredInput.SetButton("RotateLeftButton", angle < -8f);
                RewiredInput.SetButton("MoveForwardButton", Mathf.Abs(angle) < 30f);
                return to.magnitude < arrival || RoundOver;
            }, maxSeconds);
            foreach (var button in new[] { "RotateRightButton", "RotateLeftButton", "MoveForwardButton" })
                RewiredInput.SetButton(button, false);
            Engine.Step();
            return arrived;
        }

        /// <summary>The vacuum drives onto the mud print nearest to it; the print's trigger reports the contact.</summary>
        public static Dirt CleanNearestMud()
        {
            var vacuum = Player.Instance.transform.position;
            var mud = Engine.Live<Dirt>().Where(d => d._type == Dirt.DirtType.mud && d.gameObject.activeInHierarchy)
                .OrderBy(d => Vector3.Distance(d.transform.position, vacuum)).First();
            var at = mud.transform.position;
            SteerOnto(() => at);
            return mud;
        }

        /// <summary>
        /// The vacuum drives up to a thief, a knock-down trap with instant kill stops it (what HurtOnCollision calls:
        /// Thief.BlowAway, then Thief.Instakill), and the vacuum drives into the body: a limb's KillBox has the thief
        /// explode and the player eat it (the stand-in reports that contact when the vacuum meets a limb; otherwise the
        /// vacuum is bumped against the hips).
        /// </summary>
        public static bool KillAndEat(Thief thief)
        {
            SteerOnto(() => thief.transform.position, 20f, 1f);
            thief.BlowAway(Vector3.zero);
            thief.Instakill();
            Engine.RunSeconds(0.2f);
            SteerOnto(() => thief.GibRoot.position, 2f);
            Engine.RunSeconds(3f);
            return thief.dead;
        }

        /// <summary>Thieves of the round knocked out and eaten once all are in; true once the final phase runs.</summary>
        public static bool StopAllThieves()
        {
            var game = GameSystem.Instance;
            FastForward(() => game.InitialThieves > 0 && NPCManager.liveNPCs.Count == game.InitialThieves, 10f);
            Engine.RunSeconds(3f);
            foreach (var thief in NPCManager.liveNPCs.ToList())
                Say($"Thief knocked out and eaten: {KillAndEat(thief)} at {Time.time:0.0} s; {DirtCounters(game)}; stains {Stains.Count}, blood clean {BloodMaster.Instance.PercentClean:0.0} %");
            return Engine.RunUntil(() => game.IsFinalCleaningPhase, 8f);
        }

        static string DirtCounters(GameSystem game) =>
            $"dirt left {game.DirtAmt} of {game.DirtOverallAmt}, cleaned in the final phase {game.DirtCleaned}, energy {Player.Instance._energyPercentage:0.00}";

        static string HudText(string field) => Engine.GetField<UnityEngine.UI.Text>(Engine.Live<InGameUI>()[0], field).text;

        /// <summary>
        /// Won: the vacuum cleans a mud print, both thieves of level 1 are knocked out and eaten, the final
        /// cleaning phase starts; the vacuum, sprinting, collects the gibs and mud and drives over the blood stains
        /// until the phase ends; the game-over screen shows the score, and the progress is read back from the file.
        /// </summary>
        public static bool CleanUpAndWin()
        {
            if (!StartCleaningRound()) return false;
            var game = GameSystem.Instance;
            Say($"Level {GameUI.CurrentLevel} started: {DirtCounters(game)}");
            var mud = CleanNearestMud();
            Say($"Vacuum driven onto a mud print: gone {mud == null}; {DirtCounters(game)}; cleaning particle playing {Player.Instance.CleaningParticle.isPlaying}");

            int played = AudioHost.Played.Count;
            bool final = StopAllThieves();
            Say($"Final cleaning phase: {final} at {Time.time:0.0} s; countdown {game.FinalCountdown:0.0} s; {DirtCounters(game)}");
            Say($"  HUD: {HudText("_dirtTitle")} {HudText("_dirtPercentage")}, {HudText("_dirtCountdown")} s");
            CleanUp();
            bool screen = GameOverScreen(true);
            Say("Music since the thieves came: " + string.Join(", ", AudioHost.Played.Skip(played).Select(p => p.clip).Where(c => c.Contains("Song") || c.Contains("Ending")).Distinct()));
            return final && screen;
        }

        /// <summary>
        /// In the final phase: the vacuum sprints to the nearest gib, mud print or blood stain, again and again,
        /// until the round is over; the HUD's cleaned percentage and countdown are printed every 3 s.
        /// </summary>
        public static void CleanUp()
        {
            var game = GameSystem.Instance;
            RewiredInput.TapButton("Sprint");
            float nextReport = Time.time + 3f;
            while (!RoundOver && Time.time < 300f)
            {
                var vacuum = LevelHost.OnFloor(Player.Instance.transform.position);
                var spots = Engine.Live<Dirt>().Where(d => d._type != Dirt.DirtType.blood && d.gameObject.activeInHierarchy)
                    .Select(d => LevelHost.OnFloor(d.transform.position)).Concat(Stains).OrderBy(s => Vector3.Distance(s, vacuum)).ToList();
                if (spots.Count > 0) SteerOnto(() => spots[0], 3f, 0.3f);
                else Engine.Step();
                if (Time.time < nextReport) continue;
                nextReport = Time.time + 3f;
                Say($"  {Time.time:0.0} s: {HudText("_dirtPercentage")}, {HudText("_dirtCountdown")} s left (dirt {game.DirtCleaned} of {game.DirtAmt}, blood {BloodMaster.Instance.PercentClean:0.0} % clean, cleaning look {FollowCamera.Instance.CleaningVol.weight:0.00})");
            }
        }

        /// <summary>Lost: nobody stops the two thieves of level 1; they carry off all four valuables.</summary>
        public static bool ValuablesLost()
        {
            if (!StartCleaningRound()) return false;
            var game = GameSystem.Instance;
            FastForward(() => RoundOver, 30f);
            Say($"Valuables taken {game.ValuablesTaken} of {game.ValuablesInitial}, thieves escaped {game.NumThievesEscaped} of {game.InitialThieves}, final phase {game.IsFinalCleaningPhase}");
            return GameOverScreen(false);
        }

        static GameOverUI EndScreen => Engine.Live<GameOverUI>()[0];

        public static string ScreenText(string field) => Engine.GetField<UnityEngine.UI.Text>(EndScreen, field).text;

        /// <summary>Re-reads the prefs file as a new start of the game would.</summary>
        public static void ReloadPrefs()
        {
            Engine.GetField<System.Collections.IDictionary>(typeof(PunkPlayerPrefs), "Loaded").Clear();
            Engine.SetField(typeof(PunkPlayerPrefs), "_hasLoaded", false);
            PunkPlayerPrefs.LoadPunkPlayerPrefs();
        }

        /// <summary>The lines as they appear, a key pressed after the second to skip the rest, the rank, the buttons, the prefs file.</summary>
        static bool GameOverScreen(bool won)
        {
            bool shown = Engine.RunUntil(() => RoundOver, 5f);
            Say($"Game over at {Time.time:0.0} s: \"{ScreenText("_winText")}\"");
            var lines = new List<string>();
            Engine.RunUntil(() =>
            {
                foreach (var line in ScreenText("_scoreText").Split('\n').Where(l => l.Length > 0).Skip(lines.Count))
                {
                    lines.Add(line);
                    Say($"  {Time.time:0.0} s: {line}");
                }
                return lines.Count >= 2;
            }, 5f);
            Engine.TapKey(KeyCode.Space);
            Engine.RunSeconds(1f);
            Say($"  key pressed; now shown: {ScreenText("_scoreText").Replace("\n", " | ")}");
            var rank = ScreenText("_rankText");
            var buttons = Engine.GetField<UnityEngine.UI.Button[]>(EndScreen, "_buttons").Where(b => b.gameObject.activeSelf).Select(b => b.name);
            Say($"Rank {rank}; buttons shown: {string.Join(", ", buttons)}");
            ReloadPrefs();
            string Saved(string key) => PunkPlayerPrefs.HasKey(key) ? PunkPlayerPrefs.GetInt(key).ToString() : "not saved";
            Say($"Read back from {PunkPlayerPrefs.FileName}: LevelProgress {Saved("LevelProgress")}, BestRank_Level1 {Saved("BestRank_Level1")}, GalleryUnlocked {Saved("GalleryUnlocked")}; errors {Engine.ExceptionCount}");
            return shown && (won ? rank != "F" : rank == "F") && Engine.ExceptionCount == 0;
        }
    }
}
