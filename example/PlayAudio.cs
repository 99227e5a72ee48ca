// Play-throughs of the audio: pooled sounds and their handles, the music layers and stings, UI and impact sounds.
using System.Linq;
using Selnevex;
using Stubs;
using UnityEngine;

namespace Example
{
    public static partial class Play
    {
        /// <summary>
        /// Sounds played through the Selnevex calls the game's scripts make, on the main menu's sound system: a
        /// footstep set in sequence, a glass set at random with a dB and semitone range, a looping hum on an object
        /// with its handle turned down and stopped, a 2D and a delayed sound; then the time scale slowed and stopped.
        /// </summary>
        public static bool AudioSounds()
        {
            bool menu = BootToMainMenu();
            SayPools("main menu");
            int seen = AudioHost.Played.Count;

            var steps = SoundSet("Step", 4, ZClipMode.Sequence);
            var glass = SoundSet("Glass", 3, ZClipMode.Random);
            glass.DontRepeatLast = 1;
            glass.AudioSettings.Volume = new RangedFloat { minValue = -12f, maxValue = -6f };
            glass.AudioSettings.Pitch = new RangedFloat { minValue = -2f, maxValue = 2f };
            var hum = Sounds.Sound("Hum", 1f, loop: true);
            var beep = Sounds.Sound("Beep", 0.2f);
            var speaker = new GameObject("Speaker");
            speaker.transform.position = new Vector3(3f, 0f, 4f);

            Say("Footsteps in sequence (4 clips), one a frame:");
            for (int i = 0; i < 5; i++) { steps.Play(); Engine.Step(); }
            seen = SaySounds(seen);
            var stepClips = AudioHost.Played.Skip(seen - 5).Select(p => p.clip).ToList();

            Say("Glass at random without repeating the last, at (1, 0, 2) with volume factor 0.5:");
            ZHandle glassHandle = null;
            for (int i = 0; i < 4; i++) { glassHandle = glass.Play(new Vector3(1f, 0f, 2f), 0.5f); Engine.Step(); }
            seen = SaySounds(seen);
            Say($"  the last one sounds at {glassHandle.SourceTransform.position}");

            ZHandle humHandle = hum.Play(speaker.transform);
            var humSource = humHandle.SourceTransform.GetComponent<AudioSource>();
            Say($"Hum on the speaker: its source is under {humHandle.SourceTransform.parent?.name} at {humHandle.SourceTransform.position}");
            humHandle.Volume = 0.5f;
            float half = humSource.volume;
            humHandle.VolumeMult = 0f;
            Say($"  handle Volume 0.5 -> source volume {half:0.00}; VolumeMult 0 -> {humSource.volume:0.00}; Volume reads back {humHandle.Volume:0.00}");
            humHandle.VolumeMult = 1f;
            beep.Play2D(0.8f, 1f);
            beep.PlayDelayed(speaker.transform, 0.5f);
            seen = SaySounds(seen);
            Say("  a 2D beep started at volume factor 0.8; a delayed beep waits 0.5 s");
            SayPools("sounds playing");
            Engine.RunSeconds(0.6f);
            seen = SaySounds(seen);

            // What the hacking view (0.2) and the pause menu (0) do to the clock.
            Time.timeScale = 0.2f;
            Engine.Step();
            Say($"Time scale 0.2: hum pitch {humSource.pitch:0.00}");
            Time.timeScale = 0f;
            Engine.Step();
            var humZSource = Engine.GetField<ZSource>(humHandle, "_source");
            float kept = Engine.GetField<float>(humSource.GetComponent<ZSourceController>(), "_pauseTimeFromTimeScale");
            Say($"Time scale 0: hum paused {humZSource.IsPaused}, playing {humSource.isPlaying}, kept at {kept:0.00} s");
            Time.timeScale = 1f;
            Engine.Step();
            Say($"Time scale 1: hum playing {humSource.isPlaying} at {humSource.time:0.00} s, pitch {humSource.pitch:0.00}");
            bool resumed = humSource.isPlaying && humSource.time >= kept;

            Engine.RunSeconds(1.5f);
            SayPools("one-shots ended, hum looping");
            humHandle.Stop();
            Engine.Step();
            SayPools("hum stopped");
            var pools = ZPoolManager.Instance;
            bool pooled = Engine.GetField<ZPool>(pools, "_sActive").Count == 0 && Engine.GetField<ZPool>(pools, "_hActive").Count == 0;
            bool inOrder = stepClips.Zip(stepClips.Skip(1), (a, b) => (a[^1] - '0') % 4 + 1 == b[^1] - '0').All(x => x);
            Say($"Footsteps in order: {inOrder}; all sources and handles back in their pools: {pooled}; errors: {Engine.ExceptionCount}");
            return menu && inOrder && resumed && pooled && Engine.ExceptionCount == 0;
        }

        /// <summary>A sound asset with several clips (Name1, Name2, ...), picked in the given order.</summary>
        static ZAudio SoundSet(string name, int clips, ZClipMode mode)
        {
            var audio = Sounds.Sound(name);
            audio.Items = Enumerable.Range(1, clips).Select(i => AudioHost.Clip(name + i, 0.3f)).ToList();
            audio.ClipMode = mode;
            return audio;
        }

        /// <summary>
        /// The music layers from the start: the menu song fades in as the menu scene loads; Start (the intro video
        /// skipped) brings the level and its gameplay layer; a thief on full alert brings the chase layer, a full
        /// charge the charge sting and the roombo layer, a kill the kill snapshot, and the last cleaning phase the
        /// cleaning layer, its ending sting and the win layer.
        /// </summary>
        public static bool MusicLayers()
        {
            Boot(firstStart: true);
            Engine.RunUntil(() => MusicManager.Instance != null, 30f);
            Engine.Step();
            SayPools("songs started");
            int seen = SaySounds(0);
            for (int i = 0; i < 3; i++) { SayMusic($"menu scene +{i * 0.25f:0.00} s"); Engine.RunSeconds(0.25f); }
            bool menuUp = Engine.RunUntil(() => MainMenuVisible, 10f) && MusicManager.Instance.menuHandle.Volume > 0.9f;
            SayMusic("main menu");

            ClickMenu("_startButton");
            RewiredInput.SetButton("Cancel", true);
            Engine.Step();
            RewiredInput.SetButton("Cancel", false);
            Engine.RunUntil(() => GameSystem.Instance != null, 5f);
            Engine.Step();
            SayMusic("level opened");
            Engine.RunSeconds(1f);
            SayMusic("level +1 s");
            seen = SaySounds(seen, IsMusic);
            var m = MusicManager.Instance;
            bool gameplayUp = m.gameplayHandle.Volume > 0.9f && m.menuHandle.Volume < 0.1f;

            // A thief on full alert reports itself in NPCManager.ThiefThreat each frame (done here as it would,
            // before the first thief has come in).
            NPCManager.ThiefThreat.Add(1);
            Engine.RunSeconds(1f);
            SayMusic("a thief alert +1 s");
            bool chaseUp = m.ChaseHandle.Volume > 0.9f && m.gameplayHandle.Volume < 0.2f;
            NPCManager.ThiefThreat[NPCManager.ThiefThreat.Count - 1] = 0;
            Engine.RunSeconds(1.5f);
            SayMusic("alert over +1.5 s");

            // The pause menu stops the clock: the songs pause where they are and go on from there on resume.
            var song = m.gameplayHandle.SourceTransform.GetComponent<AudioSource>();
            RewiredInput.TapButton("Pause");
            Engine.RunSeconds(0.5f);
            float at = Engine.GetField<float>(song.GetComponent<ZSourceController>(), "_pauseTimeFromTimeScale");
            Say($"Paused (time scale {Time.timeScale}): gameplay song playing {song.isPlaying}, kept at {at:0.00} s");
            RewiredInput.TapButton("Pause");
            Engine.Step();
            Say($"Resumed: gameplay song playing {song.isPlaying} at {song.time:0.00} s; every song goes on where it was kept:");
            seen = SaySounds(seen, IsMusic);
            bool pauseKept = song.isPlaying && song.time >= at;

            // Full energy (what eating a thief and its blood give) lights the eyes for a full charge.
            Player.Instance.UpdateEnergy(1f);
            Engine.Step();
            Say($"Full charge: FullRoombo {m.FullRoombo}");
            seen = SaySounds(seen, IsMusic);
            Engine.RunSeconds(1.5f);
            SayMusic("full charge +1.5 s");
            bool roomboUp = m.RoomboHandle.Volume > 0.9f;

            // A kill: the player's kill calls KillSnapshot(0.1, 1.35).
            var mixer = PauseMenuUI.Instance.Mixer;
            m.KillSnapshot(0.1f, 1.35f);
            Engine.Step();
            string kill = AudioHost.LastSnapshot(mixer)?.name;
            Engine.RunSeconds(1.5f);
            Say($"Kill snapshot: {kill}, 1.5 s later {AudioHost.LastSnapshot(mixer)?.name}");

            // The last thief gone: GameSystem starts the final cleaning phase.
            GameSystem.Instance.FinalCleaningPhase(false);
            Engine.RunSeconds(1.5f);
            SayMusic("cleaning phase +1.5 s");
            seen = SaySounds(seen, IsMusic);
            bool cleaningUp = CleaningVolume > 0.9f && m.gameplayHandle.Volume < 0.1f && !m.FullRoombo;
            Engine.RunUntil(() => m.crossFadingMusic, 70f);
            Say($"Cleaning phase over at {Time.time:0} s (countdown {GameSystem.Instance.FinalCountdown:0.0}):");
            seen = SaySounds(seen, IsMusic);
            SayPools("cleaning ending sting");
            Engine.RunUntil(() => !m.crossFadingMusic, 5f);
            Engine.RunSeconds(1f);
            SayMusic($"menu {GameUI.Instance.CurrentMenuDisplay}");
            seen = SaySounds(seen, IsMusic);
            bool winUp = m.winHandle.Volume > 0.9f && m.menuHandle.Volume < 0.1f;
            Engine.RunSeconds(4f);
            SayPools("4 s later, the ending sting's clip over");
            Say($"Errors: {Engine.ExceptionCount}");
            return menuUp && gameplayUp && pauseKept && chaseUp && roomboUp && cleaningUp && winUp && kill == "Kill" && Engine.ExceptionCount == 0;
        }

        /// <summary>
        /// The death sting: in the level the vacuum takes three hits (what a thief's blows call); the death zoom
        /// hands over to the music manager, which plays the death sting, silences the layers and brings the menu song
        /// back for the game-over screen.
        /// </summary>
        public static bool MusicOnDeath()
        {
            if (!BootToMainMenu()) return false;
            ClickMenu("_startButton");
            RewiredInput.SetButton("Cancel", true);
            Engine.Step();
            RewiredInput.SetButton("Cancel", false);
            Engine.RunUntil(() => GameSystem.Instance != null, 5f);
            Engine.RunSeconds(2f);
            var m = MusicManager.Instance;
            SayMusic("level +2 s");
            int seen = AudioHost.Played.Count;
            for (int i = 0; i < 3; i++) { Player.Instance.TakeDamage(Vector3.forward); Engine.Step(); }
            bool stung = Engine.RunUntil(() => m.crossFadingMusic, 5f);
            Engine.Step();
            SayMusic("death sting");
            seen = SaySounds(seen, IsMusic);
            bool silenced = m.gameplayHandle.Volume == 0f && m.ChaseHandle.Volume == 0f;
            Engine.RunUntil(() => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver, 5f);
            Engine.RunSeconds(1.5f);
            SayMusic($"menu {GameUI.Instance.CurrentMenuDisplay}");
            seen = SaySounds(seen, IsMusic);
            var fault = Engine.LastException?.TargetSite;
            Say($"Errors: {Engine.ExceptionCount}" + (fault == null ? "" : $", the last in {fault.DeclaringType}.{fault.Name}"));
            return stung && silenced && m.menuHandle.Volume > 0.9f && m.winHandle.Volume < 0.1f;
        }

        /// <summary>The songs and stings of the music manager (the level's own sounds are left out of the music run).</summary>
        static bool IsMusic(string clip) => clip.EndsWith("Song") || clip.EndsWith("Sting") || clip == "CleaningEnding";

        static float CleaningVolume => Engine.GetField<ZHandle>(MusicManager.Instance, "cleaningHandle").Volume;

        /// <summary>
        /// On the main menu, whose buttons carry the game's UIAudio (hover and click sounds), the pointer moves
        /// onto Settings and clicks it. Then a vase with PhysicsSounds is thrown at a wall four times: hard,
        /// again within the second, softly, and hard once more.
        /// </summary>
        public static bool UIAndImpactSounds()
        {
            bool menu = BootToMainMenu();
            var settings = Engine.GetField<UnityEngine.UI.Button>(Menu, "_settingsButton").gameObject;
            int seen = AudioHost.Played.Count;
            UIHost.PointerEnter(settings);
            Engine.Step();
            Say("Pointer onto Settings:");
            seen = SaySounds(seen);
            bool hovered = AudioHost.Played.Last().clip == "UIHover";
            UIHost.Click(settings);
            Engine.Step();
            Say($"Settings clicked (settings open: {PauseMenuUI.Instance.gameObject.activeSelf}):");
            seen = SaySounds(seen);
            bool clicked = AudioHost.Played.Last().clip == "UIClick";

            Rigidbody vase = null;
            Engine.Build(() =>
            {
                var wall = new GameObject("Wall");
                wall.transform.position = new Vector3(2f, 0f, 0f);
                wall.AddComponent<BoxCollider>();
                var vaseObject = new GameObject("Vase");
                vaseObject.AddComponent<BoxCollider>();
                vase = vaseObject.AddComponent<Rigidbody>();
                vase.useGravity = false;
                vaseObject.AddComponent<PhysicsSounds>().CollisionSound = Sounds.Sound("VaseKnock", 0.3f);
            });
            var impacts = new System.Collections.Generic.List<bool>();
            foreach (var (from, speed, what) in new[] { (-4f, 3f, "hard, after 1.7 s"), (-1f, 6f, "hard, 0.3 s later"), (-1f, 0.5f, "soft, 4 s later"), (-1f, 3f, "hard, 0.7 s later") })
            {
                vase.transform.position = new Vector3(from, 0f, 0f);
                vase.velocity = new Vector3(speed, 0f, 0f);
                int before = AudioHost.Played.Count;
                Engine.RunUntil(() => vase.velocity.x == 0f, 10f);
                vase.velocity = Vector3.zero;
                impacts.Add(AudioHost.Played.Count > before);
                Say($"Vase hits the wall {what} (impulse {speed:0.0}): {(impacts[^1] ? "knock" : "no sound")}");
                SaySounds(before);
            }
            Say($"Errors: {Engine.ExceptionCount}");
            return menu && hovered && clicked && impacts.SequenceEqual(new[] { true, false, false, true }) && Engine.ExceptionCount == 0;
        }


        /// <summary>The sound and music source pools, available / active, as ZPoolManager holds them.</summary>
        static void SayPools(string when)
        {
            var pools = ZPoolManager.Instance;
            int Count(string pool) => Engine.GetField<ZPool>(pools, pool).Count;
            Say($"Pools ({when}): sounds {Count("_sAvailable")} available / {Count("_sActive")} active, music {Count("_mAvailable")} / {Count("_mActive")}, " +
                $"handles {Count("_hAvailable")} / {Count("_hActive")}, music handles {Count("_mhAvailable")} / {Count("_mhActive")}");
        }

        static void SayMusic(string when)
        {
            var m = MusicManager.Instance;
            Say($"Music ({when}): menu {m.menuHandle.Volume:0.00}, gameplay {m.gameplayHandle.Volume:0.00}, chase {m.ChaseHandle.Volume:0.00}, " +
                $"roombo {m.RoomboHandle.Volume:0.00}, win {m.winHandle.Volume:0.00}, cleaning {CleaningVolume:0.00}");
        }

        /// <summary>The sounds started since the given count: object, clip, volume, pitch.</summary>
        static int SaySounds(int from, System.Func<string, bool> which = null)
        {
            foreach (var (source, clip, volume, pitch) in AudioHost.Played.Skip(from))
                if (which == null || which(clip)) Say($"  played {clip} on {source}: volume {volume:0.00}, pitch {pitch:0.00}");
            return AudioHost.Played.Count;
        }
    }
}
