// Play-throughs of pooling, the cameras and the looks: what the game set on the stand-in's transforms,
// materials, property blocks, lights, lines and shader globals while a player plays.
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Example
{
    public static partial class Play
    {
        /// <summary>
        /// Formatting helpers for the log. M prints only the matrix's first row.
        /// </summary>
        static string V(Vector3 v) => $"({v.x:0.00}, {v.y:0.00}, {v.z:0.00})";
        static string C(Color c) => $"({c.r:0.##}, {c.g:0.##}, {c.b:0.##})";
        static string M(Matrix4x4 m) => $"{m.m00:0.00}, {m.m01:0.00}, {m.m02:0.00}, {m.m03:0.00}";
        /// <summary>
        /// Direct children only, with "(off)" marking inactive ones.
        /// </summary>
        static string Names(Transform parent) => string.Join(", ", parent.Cast<Transform>().Select(t => t.name + (t.gameObject.activeSelf ? "" : " (off)")));

        /// <summary>
        /// Reads the pool's private static instance. Parked pooled objects sit under its transform.
        /// </summary>
        public static Transform PoolParking => Engine.GetField<PoolController>(typeof(PoolController), "_instance").transform;

        /// <summary>On level 2: break-in effects taken from the pool and returned by their Repooler; a hack effect
        /// returned and handed out again, playing again as it is switched on; the window's shards removed after their time; a limited pool (which nothing
        /// in the game uses, so called here) caps at two; the return to the menu puts back what is still out.</summary>
        public static bool PoolReuse()
        {
            bool started = IntoPlayerLevel(2);
            var active = PoolController.ActiveBitsParent;
            Transform breakIn = null;
            // The assignment inside the condition keeps the found break-in effect for later
            // checks.
            Run(10f, () => (breakIn = active.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("BreakInFX"))) != null);
            float taken = Time.time;
            Say($"{Time.time:0.0} s, a window broken into: out [{Names(active)}]");
            Run(15f, () => breakIn.parent == PoolParking);
            // Repooled means reparented under the pool and inactive.
            bool repooled = breakIn.parent == PoolParking && !breakIn.gameObject.activeSelf;
            Say($"{Time.time - taken:0.0} s later the Repooler returned it: parked [{Names(PoolParking)}]");

            DriveTo(new Vector3(5, 0, 5));
            HackDevice(Device<Fireplace>());
            var hackFx = active.Cast<Transform>().First(t => t.name.StartsWith("HackFX"));
            Say($"{Time.time:0.0} s, fireplace hacked: out [{Names(active)}]");
            // Waits up to 8 s for the hack effect to be parked again.
            Run(8f, () => hackFx.parent == PoolParking);
            Say($"{Time.time:0.0} s, its use over: parked [{Names(PoolParking)}]");
            HackDevice(Device<Distraction>());
            // The same transform must come back: under the active parent, active, and with its
            // particle system playing.
            bool reused = hackFx.parent == active && hackFx.gameObject.activeSelf && hackFx.GetComponent<ParticleSystem>().isPlaying;
            Say($"Radio hacked: the same HackFX handed out again, playing on awake {reused}; out [{Names(active)}]");

            DriveTo(new Vector3(7, 0, 3));
            // The lounge window is chosen by its parent's name.
            var window = Engine.Live<HackableWindow>().First(w => w.transform.parent.name == "Window_Lounge");
            // GetComponentsInChildren with true includes inactive children and the Gibs root
            // itself. Skip(1) drops that root, so only the shards are tracked.
            var shards = Engine.GetField<GameObject>(window, "Gibs").GetComponentsInChildren<Transform>(true).Skip(1).ToList();
            var light = window.LinkedLight;
            HackDevice(window);
            // A shard counts as fading once it has a DelayedDisapear component.
            Run(3f, () => shards.Any(s => s.GetComponent<DelayedDisapear>() != null));
            float broke = Time.time;
            Say($"{Time.time:0.0} s, lounge window hacked and shattered: light cookie {light.cookie?.name}; shards fading {shards.Count(s => s.GetComponent<DelayedDisapear>() != null)}");
            // Destroyed shards compare equal to null, so this waits until every shard is removed.
            Run(10f, () => shards.All(s => s == null));
            bool removed = shards.All(s => s == null);
            Say($"{Time.time - broke:0.0} s later the shards are removed: {removed}");

            var prefab = Vacuum.DamageParticles;
            var limited = new System.Collections.Generic.List<Transform>();
            // Three takes with a limit of 2, one frame apart. The check needs the third take to
            // hand back the first instance, and the second to be a different one.
            for (int i = 0; i < 3; i++) { limited.Add(PoolController.GetFromLimitedPool(prefab, 2)); Engine.Step(); }
            bool capped = limited[2] == limited[0] && limited[1] != limited[0];
            PoolController.Repool(limited[1]);
            var again = PoolController.GetFromLimitedPool(prefab, 2);
            // After the second instance is returned, the next take must give back that same
            // instance, active.
            capped &= again == limited[1] && again.gameObject.activeSelf;
            Say($"Limited pool of {prefab.name}, limit 2, three taken: ids {string.Join(", ", limited.Select(t => t.GetInstanceID()))}; the second returned and taken again: {again.GetInstanceID()}");

            int outBefore = active.childCount;
            RewiredInput.TapButton("Pause");
            // Two frames for the pause menu to open before its button is clicked.
            Engine.Step();
            Engine.Step();
            ClickPause("ReturnToMenu");
            bool menu = Engine.RunUntil(() => MainMenuVisible, 5f);
            Say($"Back to the menu ({menu}): out {outBefore} -> {active.childCount}; parked [{Names(PoolParking)}]; errors {Engine.ExceptionCount}");
            // Everything still out must be put back by the return to the menu, leaving the active
            // parent with no children.
            return started && repooled && reused && removed && capped && menu && active.childCount == 0 && Engine.ExceptionCount == 0;
        }

        /// <summary>
        /// The follow camera's vignette, read from a private field.
        /// </summary>
        static Vignette CamVignette => Engine.GetField<Vignette>(FollowCamera.Instance, "m_Vignette");

        /// <summary>
        /// Reads the mixer's exposed "Hiding" parameter. The checks treat it as a cutoff in Hz:
        /// under 501 while hiding, over 21999 outside.
        /// </summary>
        static float LowPass()
        {
            FollowCamera.Instance._MasterGroup.audioMixer.GetFloat("Hiding", out float value);
            return value;
        }

        /// <summary>Where the follow camera stands from its target, with no shake: (5, 7, -5) plus zoom along its view.</summary>
        public static Vector3 CamFromTarget(Vector3 target)
        {
            var cam = FollowCamera.Instance;
            // Removes the expected offset (AngledConfig's x and z with offset.y, plus zoom along
            // the view), so the result is zero when the camera is at rest and not shaking.
            return cam.transform.position - target - (new Vector3(cam.AngledConfig.x, cam.offset.y, cam.AngledConfig.z) + cam.zoom * cam.transform.forward);
        }

        static string CamState()
        {
            var cam = FollowCamera.Instance;
            var t = cam.transform;
            return $"camera at {V(t.position)}, {V(t.position - Vacuum.transform.position)} from the vacuum, turned {V(t.eulerAngles)}, zoom {cam.zoom:0.00}; "
                + $"listener {V(cam.AudioList.transform.position - Vacuum.transform.position)} from the vacuum; vignette {CamVignette.intensity.value:0.00}, low-pass {LowPass():0} Hz";
        }

        /// <summary>On level 2: the camera follows the vacuum at its angle and zoom, shakes when a device is hacked,
        /// closes in with a vignette and a muffled mix while hiding, and zooms in slowly on the vacuum's death.</summary>
        public static bool CameraFollow()
        {
            bool started = IntoPlayerLevel(2);
            Say("In the level: " + CamState());
            Press("MoveForwardButton", 1f);
            Say("Forward 1 s: " + CamState());
            // Following means the offset is within 0.01 of rest and the audio listener is exactly
            // at the vacuum.
            bool follows = CamFromTarget(Vacuum.transform.position).magnitude < 0.01f && FollowCamera.Instance.AudioList.transform.position == Vacuum.transform.position;

            DriveTo(new Vector3(5, 0, 5));
            HackDevice(Device<Fireplace>(), leave: false);
            var cam = FollowCamera.Instance;
            var shakes = new System.Collections.Generic.List<string>();
            float from = Time.unscaledTime;
            // Samples every 0.05 s of unscaled time, for at most 1 s, until the shake time runs
            // out.
            Engine.RunUntil(() =>
            {
                shakes.Add($"{Time.unscaledTime - from:0.00} s: {cam.shakeDur:0.00} s left, off by {CamFromTarget(Vacuum.transform.position).magnitude:0.00}");
                return cam.shakeDur <= 0f;
            }, 1f, 0.05f);
            Say("Fireplace hacked, the camera shakes: " + string.Join("; ", shakes));
            // A shake needs more than three samples and the camera back at rest afterwards.
            bool shook = shakes.Count > 3 && CamFromTarget(Vacuum.transform.position).magnitude < 0.01f;
            Press("Hack");

            bool hid = Hide();
            Run(2f);
            Say("Hiding 2 s: " + CamState());
            // Hiding: the vignette is at 0.4, the zoom at -4, and the low-pass is at 500 Hz or
            // less.
            hid &= Mathf.Abs(CamVignette.intensity.value - 0.4f) < 0.01f && Mathf.Abs(cam.zoom + 4f) < 0.01f && LowPass() < 501f;
            DriveTo(new Vector3(1.5f, 0, 2.5f), 0.2f);
            Run(2f);
            Say("Out again 2 s: " + CamState());
            // Outside again: the vignette is near 0, the zoom is back at -5, and the low-pass is
            // above 21999 Hz.
            hid &= CamVignette.intensity.value < 0.01f && Mathf.Abs(cam.zoom + 5f) < 0.01f && LowPass() > 21999f;

            Press("Sprint");
            // Sprinting to be seen, then kicked until the vacuum's health is down to 1.
            GetKicked(FirstLooting());
            Run(20f, () => Vacuum.health == 1);
            // Exceptions counted before the fatal kick. Only these count toward the result.
            int errors = Engine.ExceptionCount;
            // Waits for the camera's private zooming flag before sampling the zoom.
            Run(20f, () => Engine.GetField<bool>(cam, "zooming"));
            var zooms = new System.Collections.Generic.List<string>();
            var at = cam.transform.position;
            // Samples the zoom every 0.25 s until Time.timeScale is back to 1, for at most 3 s.
            Engine.RunUntil(() =>
            {
                zooms.Add($"{cam.zoom:0.0} (time scale {Time.timeScale})");
                return Time.timeScale == 1f;
            }, 3f, 0.25f);
            Say($"The last kick, the death zoom: {string.Join(", ", zooms)}; moved {V(cam.transform.position - at)} toward the vacuum's last place; game over {GameSystem.Instance.GameOver}");
            // The private FollowTarget transform, used as the rest point after death in place of
            // the vacuum.
            var proxy = Engine.GetField<Transform>(cam, "FollowTarget");
            var deathShakes = new System.Collections.Generic.List<float>();
            Engine.RunUntil(() => { deathShakes.Add(CamFromTarget(proxy.position).magnitude); return cam.shakeDur <= 0f; }, 1f);
            Engine.Step();
            // Prints every third shake sample to keep the line short.
            Say($"Then it shakes, off by {string.Join(", ", deathShakes.Where((_, i) => i % 3 == 0).Select(d => d.ToString("0.00")))}; at rest {CamFromTarget(proxy.position).magnitude:0.00} from zoom {cam.zoom:0.0} on the vacuum's last place");
            // The death zoom must end at 3.5 after more than three samples, shake beyond 0.05, and
            // settle at rest on the proxy.
            bool zoomed = Mathf.Abs(cam.zoom - 3.5f) < 0.01f && zooms.Count > 3 && deathShakes.Max() > 0.05f && CamFromTarget(proxy.position).magnitude < 0.01f;
            Say($"Errors before the death {errors}");
            return started && follows && shook && hid && zoomed && errors == 0;
        }

        /// <summary>In the final cleaning phase of level 1: the camera cross-fades from the master look to the cleaning look.</summary>
        public static bool CameraCleaningLook()
        {
            if (!StartCleaningRound()) return false;
            var cam = FollowCamera.Instance;
            Say($"Round on: master look {cam.MasterVol.weight:0.00}, cleaning look {cam.CleaningVol.weight:0.00}");
            var fade = new System.Collections.Generic.List<string>();
            // Starts at 0 so the first sample is taken on the first frame of the cleaning phase.
            float next = 0f;
            void Watch(float dt)
            {
                // Samples at most every 0.5 s of game time, only during the final cleaning phase,
                // and stops at eight samples, which is about 4 s of the fade.
                if (!GameSystem.Instance.IsFinalCleaningPhase || Time.time < next || fade.Count == 8) return;
                next = Time.time + 0.5f;
                fade.Add($"{cam.MasterVol.weight:0.00}/{cam.CleaningVol.weight:0.00}");
            }
            // Watch runs on every frame through FrameTick and is removed before returning, so
            // later rounds do not keep sampling.
            Engine.FrameTick += Watch;
            bool final = StopAllThieves();
            Engine.RunUntil(() => fade.Count == 8, 5f);
            Engine.FrameTick -= Watch;
            Say($"Final cleaning phase {final}: master/cleaning look each 0.5 s from its start: {string.Join(", ", fade)}; eyes {Eyes()}; errors {Engine.ExceptionCount}");
            // The fade must be nearly done (cleaning look above 0.95), with the two weights
            // summing to 1 within 1e-4.
            return final && fade.Count == 8 && cam.CleaningVol.weight > 0.95f && Mathf.Abs(cam.MasterVol.weight + cam.CleaningVol.weight - 1f) < 1e-4f && Engine.ExceptionCount == 0;
        }

        static string FpsState()
        {
            var d = Vacuum.FPSCamera.GetComponent<DynamicCamera>();
            var t = d.transform;
            return $"vacuum-cam on {t.gameObject.activeSelf} at {V(t.localPosition)}, pitch {t.localEulerAngles.x:0.0}, FOV {d.cam.fieldOfView:0.0}; under furniture {d.UnderStuff}, wall behind {d.WallBehind}";
        }

        /// <summary>On level 2, a debug build: V switches to the vacuum-cam; under the sofa it lowers and narrows, with
        /// the bookcase behind it it widens.</summary>
        public static bool VacuumCam()
        {
            bool started = IntoPlayerLevel(2);
            // V opens the vacuum-cam only in a debug build. The flag is turned off again before
            // returning.
            Engine.DebugBuild = true;
            Engine.TapKey(KeyCode.V);
            Run(1f);
            var d = Vacuum.FPSCamera.GetComponent<DynamicCamera>();
            Say($"V pressed (debug build), 1 s: {FpsState()}");
            // Open means the vacuum-cam is active with a field of view of 65. Under furniture
            // needs 55 and a pitch of 10, and a wall behind needs 75.
            bool open = d.gameObject.activeSelf && Mathf.Abs(d.cam.fieldOfView - 65f) < 0.1f;
            Hide();
            Run(1f);
            Say("Under the sofa: " + FpsState());
            bool under = d.UnderStuff && Mathf.Abs(d.cam.fieldOfView - 55f) < 0.1f && Mathf.Abs(d.transform.localEulerAngles.x - 10f) < 0.1f;
            DriveTo(new Vector3(6f, 0, 0.8f), 0.1f);
            // From (6, 0, 0.8), facing (6, 0, 5) means facing +z, with the bookcase behind.
            TurnTo(new Vector3(6f, 0, 5f));
            Run(1f);
            Say("Backed up to the bookcase: " + FpsState());
            bool wall = d.WallBehind && Mathf.Abs(d.cam.fieldOfView - 75f) < 0.1f;
            Engine.DebugBuild = false;
            Say($"Errors {Engine.ExceptionCount}");
            return started && open && under && wall && Engine.ExceptionCount == 0;
        }

        static RoombaEyes VacuumEyes => Engine.Live<RoombaEyes>().First();

        /// <summary>The eyes between blinks: their index, colour, light, spin.</summary>
        public static string Eyes()
        {
            var eyes = VacuumEyes;
            // Waits up to 0.2 s for a blink to end, then one more frame before the eyes are read.
            Engine.RunUntil(() => !eyes.blink, 0.2f);
            Engine.Step();
            return $"index {eyes._Index} (shader {eyes.mat.GetFloat("_Index")}), colour {C(eyes.mat.GetColor("_Color"))}, light {C(eyes.eyeLight.color)}, spin {eyes.mat.GetFloat("_SpinSpeed")}";
        }

        static string BandanaState()
        {
            var b = Engine.Live<Bandana>().First();
            return $"bandana shown {b.GetComponent<Renderer>().enabled}, powered {b._bandana.GetFloat("_Powered"):0.00}, spawn effect playing {b.spawnFX.isPlaying} at z {b.spawnFX.transform.localPosition.z:0.00}";
        }

        /// <summary>On level 2: the eyes, bandana, aim line and hack overlay as the vacuum idles, hides, holds the soap
        /// out, tops up, aims a ram, spins, hacks and is kicked.</summary>
        public static bool RobotLooks()
        {
            bool started = IntoPlayerLevel(2);
            var eyes = VacuumEyes;
            Say($"Idle: eyes {Eyes()}; {BandanaState()}");
            int blinks = 0;
            bool was = false;
            // Counts blink starts (false to true). The condition always returns false, so the full
            // 6 s runs.
            Run(6f, () => { if (eyes.blink && !was) blinks++; was = eyes.blink; return false; });
            Say($"Blinks in 6 s: {blinks}");
            // The eye index is 0 when idle, 6 when hiding, 5 with the soap held out, 7 at full
            // energy, 2 when spinning and 4 when kicked.
            bool ok = eyes._Index == 0 && blinks >= 1;
            Hide();
            Say($"Hiding: eyes {Eyes()}");
            ok &= eyes._Index == 6;

            var soap = Engine.Live<SoapBar>().First();
            DriveTo(soap.transform.position, 0.6f);
            // The first Suck picks up the soap, and the second, half a second later, is the one
            // after which the soap is held out.
            Press("Suck");
            Run(0.5f);
            Press("Suck");
            Say($"Soap held out: eyes {Eyes()}");
            ok &= eyes._Index == 5;
            Press("Suck");
            Run(0.5f);

            FullEnergy();
            Run(1f);
            Say($"Full energy, 1 s: eyes {Eyes()}; {BandanaState()}; full-charge music layer {MusicManager.Instance.FullRoombo}");
            ok &= eyes._Index == 7 && MusicManager.Instance.FullRoombo;
            // Faces (6, 0, 0.3) before priming the charge.
            TurnTo(new Vector3(6f, 0f, 0.3f));
            Press("Charge");
            var aim = Vacuum.GetComponent<DirectionIndicator>();
            var line = Engine.GetField<LineRenderer>(aim, "rend");
            Say($"Charge primed ({Vacuum.CurrentMoveState}): aim line shown {line.enabled} from {V(line.GetPosition(0))} to {V(line.GetPosition(1))}, arrow shown {aim.Arrow.enabled} at {V(aim.Arrow.transform.parent.position)}; vacuum at {V(Vacuum.transform.position)} facing {V(Vacuum.transform.forward)}");
            ok &= line.enabled && aim.Arrow.enabled;
            // Waits until the charge reaches its top speed, then presses Charge again to ram.
            Run(5f, () => Vacuum.ChargeSpeed >= Player.ChargeMaxSpeed);
            Press("Charge");
            Run(2f);
            Say($"Rammed: eyes {Eyes()}; {BandanaState()}; aim line shown {line.enabled}");

            // Holds rotate-right for 4.5 s. The spin check needs a shader spin speed of 500.
            RewiredInput.SetButton("RotateRightButton", true);
            Run(4.5f);
            Say($"Spinning 4.5 s: eyes {Eyes()}");
            ok &= eyes._Index == 2 && eyes.mat.GetFloat("_SpinSpeed") == 500f;
            RewiredInput.SetButton("RotateRightButton", false);
            Run(0.5f);

            var spirit = Vacuum.HackingOverlayEffect;
            Press("Hack");
            Run(0.5f);
            var m = spirit.EffectMaterial;
            var globals = (Vector4[])RenderHost.Global("_SicknessWorldPositions");
            Say($"Hack mode 0.5 s: overlay {m.GetFloat("_SpiritWorld")}, phase {m.GetFloat("_PhaseDistance"):0.0} from {m.GetVector("_WorldSpacePhasePos")}; _SicknessWorldPositions {globals?.Length} entries, all zero {globals?.All(g => g.Equals(default(Vector4)))}");
            // Hack mode needs the overlay on, a positive phase distance and 20 entries in the
            // global sickness positions.
            ok &= m.GetFloat("_SpiritWorld") == 1f && m.GetFloat("_PhaseDistance") > 0f && globals?.Length == 20;
            Press("Hack");
            Say($"Hack again: overlay {m.GetFloat("_SpiritWorld")}, phase {m.GetFloat("_PhaseDistance"):0.0}");

            Press("Sprint");
            GetKicked(FirstLooting());
            bool hurt = Run(0.5f, () => Vacuum.damagedLocked);
            Say($"Kicked: eyes {Eyes()}");
            ok &= hurt && eyes._Index == 4;
            Say($"Errors {Engine.ExceptionCount}");
            return started && ok && Engine.ExceptionCount == 0;
        }

        /// <summary>On level 2: each thief's body, extras, meters, sight cone and its depth view, path line; the loot meshes.</summary>
        public static bool ThiefLooks()
        {
            // Uses StartLevel, then waits until the initial thief count equals the minimum number
            // of enemies.
            bool started = StartLevel(2);
            var game = GameSystem.Instance;
            Engine.RunUntil(() => game.InitialThieves == game.MinEnemies, 30f);
            Engine.RunSeconds(1f);
            bool ok = started && NPCManager.liveNPCs.Count == 3;
            foreach (var thief in NPCManager.liveNPCs)
            {
                var gen = thief.GetComponentInChildren<ThiefGenerator>();
                // The cast throws if the thief's renderer is not a skinned mesh.
                var skin = (SkinnedMeshRenderer)thief.Rend;
                var ui = Engine.Live<NPCUI>().First(u => u.master == thief);
                // A dot product of about 1 with this vector means the meters face the camera.
                var toCam = (Camera.main.transform.position - ui.transform.position).normalized;
                var cone = thief.VisionVis;
                var block = new MaterialPropertyBlock();
                cone.GetPropertyBlock(block);
                var vision = thief.GetComponentInChildren<VisionController>();
                var path = Engine.GetField<LineRenderer>(thief.GetComponent<PathVisualisation>(), "path");
                var corners = thief.Agent.path.corners;
                Say($"{thief.route.RoomKey} thief: {(thief.isFemale ? "female" : "male")}, shapes [{string.Join(", ", Enumerable.Range(0, 4).Select(i => skin.GetBlendShapeWeight(i).ToString("0")))}], ponytail {gen.PonyTail.activeSelf}, backpack {gen.BackPack.activeSelf}");
                Say($"  meters at {V(ui.transform.position)} over {V(thief.transform.position)} under {ui.transform.parent.name}, facing the camera {Vector3.Dot(ui.transform.forward, toCam):0.00}; cone turned {V(cone.transform.eulerAngles)}");
                Say($"  sight: camera draws into {vision.GetComponent<Camera>().targetTexture?.name} {vision.GetComponent<Camera>().targetTexture?.width}, cone's _CullTex {block.GetTexture("_CullTex")?.name}, _cullMatrix row 0 ({M(block.GetMatrix("_cullMatrix"))})");
                Say($"  path line under {path.transform.parent.name}: {path.positionCount} points {string.Join(" ", Enumerable.Range(0, path.positionCount).Select(i => V(path.GetPosition(i))))} (agent corners {string.Join(" ", corners.Select(V))})");
                // Blend shape 0 is at 100, and the ponytail is shown, exactly when the thief is
                // female. The cone's cull texture must be the vision camera's target, its cull
                // matrix must be set, the meters must sit at height 2, the cone must have no
                // pitch, and the path line must be parented under the GameSystem.
                ok &= (skin.GetBlendShapeWeight(0) == 100f) == thief.isFemale && gen.PonyTail.activeSelf == thief.isFemale
                    && block.GetTexture("_CullTex") == vision.GetComponent<Camera>().targetTexture && !block.GetMatrix("_cullMatrix").Equals(default(Matrix4x4))
                    && ui.transform.position.y == 2f && cone.transform.eulerAngles.x == 0f && path.transform.parent == game.transform;
            }
            // Mesh names of the active loot randomisers, which must all start with "Loot".
            var loot = Engine.Live<LootRandomiser>().Where(l => l.isActiveAndEnabled).Select(l => l.GetComponent<MeshFilter>().mesh?.name).ToList();
            Say($"Loot facades of the rooms in use: {string.Join(", ", loot)}; errors {Engine.ExceptionCount}");
            return ok && loot.All(n => n != null && n.StartsWith("Loot")) && Engine.ExceptionCount == 0;
        }

        /// <summary>On level 2: the house's colours and palette, the rooms' hue shifts (also in a device's highlight), the
        /// pictures' UV offsets, the bobbing lamp.</summary>
        public static bool HouseLooks()
        {
            bool started = IntoPlayerLevel(2);
            var looks = Engine.Live<ColorManager>().First();
            Say("Materials: " + string.Join("; ", looks.materialList.Select(m => $"{m.shader.name} colour {C(m.GetColor("_Color"))}, emission {C(m.GetColor("_Emission"))}")));
            var palette = (Vector4[])RenderHost.Global("_ColorPalette");
            Say($"_ColorPalette: {palette?.Length} entries: {string.Join(" ", palette?.Take(6).Select(v => C(v)) ?? new string[0])} ...");
            // Reads the renderer's property block, not its material, so a per-object hue shift
            // shows here.
            float Hue(Component c)
            {
                var block = new MaterialPropertyBlock();
                c.GetComponent<Renderer>().GetPropertyBlock(block);
                return block.GetFloat("_HueShift");
            }
            // Windows are left out of the hue list.
            var devices = Engine.Live<Hackable>().Where(h => !(h is HackableWindow)).ToList();
            Say("Hue shifts: " + string.Join(", ", devices.Select(h => $"{h.name} {Hue(h):0.0}/{h.hueShift:0.0}")));
            var pictures = Engine.Live<MeshRenderer>().Where(r => r.name.StartsWith("Picture")).OrderBy(r => r.name).ToList();
            Say("Pictures' _UVOffset: " + string.Join(", ", pictures.Select(r => { var b = new MaterialPropertyBlock(); r.GetPropertyBlock(b); return $"{r.name} {b.GetVector("_UVOffset")}"; })));
            var lamp = Engine.Live<LightMovement>().First().transform;
            // Six samples 0.25 s apart, covering 1.5 s. The lamp must show more than two distinct
            // heights.
            var heights = Enumerable.Range(0, 6).Select(i => { Run(0.25f); return lamp.localPosition.y.ToString("0.00"); }).ToList();
            Say($"Lamp height each 0.25 s: {string.Join(", ", heights)}");

            DriveTo(new Vector3(5, 0, 5));
            var fire = Device<Fireplace>();
            Press("Hack");
            var screen = Camera.main.WorldToScreenPoint(fire.GetComponent<Collider>().bounds.center);
            // Points the pointer at the screen position of the fireplace collider's centre, so it
            // gets the hack highlight.
            RewiredInput.PointerPosition = new Vector2(screen.x, screen.y);
            Run(0.1f);
            var lit = new MaterialPropertyBlock();
            fire.GetComponent<Renderer>().GetPropertyBlock(lit);
            Say($"Hack mode, pointer on the fireplace: its highlight {lit.GetFloat("_Alpha")} with hue {lit.GetFloat("_HueShift"):0.0}; errors {Engine.ExceptionCount}");
            Press("Hack");

            var core = looks.materialList[0];
            // The first material's emission must be its colour times 0.5, the palette must have 32
            // entries with red at index 1, the fridge's block hue must be 0.1, and the fireplace's
            // highlight must be at alpha 1 with its 0.3 hue.
            return started && core.GetColor("_Color").Equals(looks.colorList[0]) && core.GetColor("_Emission").Equals(looks.colorList[0] * 0.5f)
                && palette?.Length == 32 && palette[1].Equals(new Vector4(1, 0, 0, 1)) && palette[31].Equals(default(Vector4))
                && Hue(Device<Fridge>()) == 0.1f && Device<Fireplace>().hueShift == 0.3f && lit.GetFloat("_Alpha") == 1f && lit.GetFloat("_HueShift") == 0.3f
                && heights.Distinct().Count() > 2 && Engine.ExceptionCount == 0;
        }

        /// <summary>In the main menu: the controls hint's labels; a button's caption recoloured while the pointer is on it.</summary>
        public static bool MenuLooks()
        {
            if (!BootToMainMenu()) return false;
            var labels = Engine.Live<ControlLabel>();
            Say("Controls hint: " + string.Join(", ", labels.Select(l => $"[{l.KeyLabel.text}] {l.ControlTextLabel.text}")));
            // The start button is read from the menu's private field, and its caption is the first
            // recolour target.
            var start = Engine.GetField<UnityEngine.UI.Button>(Menu, "_startButton").gameObject;
            var caption = start.GetComponent<ChangeColorOnSelect>().Targets[0];
            var before = caption.color;
            UIHost.PointerEnter(start);
            var over = caption.color;
            UIHost.PointerExit(start);
            Say($"Start button's caption: {C(before)}, pointer on it {C(over)}, pointer off {C(caption.color)}; errors {Engine.ExceptionCount}");
            // Needs two labels with "Space" first, and a caption that turns yellow under the
            // pointer and returns to its colour afterwards.
            return labels.Count == 2 && labels[0].KeyLabel.text == "Space" && over.Equals(Color.yellow) && caption.color.Equals(before) && Engine.ExceptionCount == 0;
        }
    }
}
