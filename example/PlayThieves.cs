// Play-throughs of the thieves in a level started from the menu; the level's engine part (LevelHost)
// sends the clips' animation events (FootStep while a thief walks, Damage during a kick).
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;
using K = Example.ThiefKit;
using S = Thief.State;

namespace Example
{
    /// <summary>The thief runs' frame loop (a line per change), job results and steering.</summary>
    public static class ThiefKit
    {
        /// <summary>
        /// Maps each check's name to whether it passed. Job overwrites an entry with the same name,
        /// so a name used twice in one round keeps only the later result. StartLevel clears it, and
        /// Done needs every value to be true.
        /// </summary>
        public static readonly Dictionary<string, bool> Jobs = new Dictionary<string, bool>();
        /// <summary>
        /// Record kept for each thief seen. The id is given in first-seen order from 1, line is the
        /// last status string printed, and states holds the sequence of states with consecutive
        /// repeats removed.
        /// </summary>
        class Seen { public int id; public string line; public List<Thief.State> states = new List<Thief.State>(); }
        /// <summary>
        /// Keyed by the Thief reference. Entries stay after a thief leaves the live and knocked-out
        /// lists, so Observe keeps reporting it until StartLevel clears the map.
        /// </summary>
        static readonly Dictionary<Thief, Seen> watched = new Dictionary<Thief, Seen>();
        /// <summary>
        /// Last printed Counters string. StartLevel sets it to null, so the first Observe of a
        /// round always prints the counters.
        /// </summary>
        static string counters;

        public static Player Vacuum => Player.Instance;
        static GameSystem Sys => GameSystem.Instance;
        /// <summary>
        /// Gives "thief 0" for a thief that Observe has not recorded yet, and its first-seen id
        /// otherwise.
        /// </summary>
        public static string Name(Thief t) => "thief " + (watched.TryGetValue(t, out var w) ? w.id : 0);
        /// <summary>
        /// Uses the dictionary indexer, so this throws for a thief that Observe has never seen.
        /// </summary>
        public static List<Thief.State> States(Thief t) => watched[t].states;
        /// <summary>
        /// Drops the height so distances and directions are measured on the floor plane.
        /// </summary>
        public static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
        public static void Say(string s) => Play.Output($"{Time.time:0.0} s: {s}");

        /// <summary>
        /// Stores the result under the job's name and prints it, with "NOT SEEN" when it failed.
        /// </summary>
        public static void Job(string job, bool ok, string what)
        {
            Jobs[job] = ok;
            Play.Output($"  [{job} {(ok ? "ok" : "NOT SEEN")}] {what}");
        }

        /// <summary>
        /// Returns ", s" only when on, so State builds a comma list. For example, knockedDown and
        /// stunned on a looting thief give "looting, down, stunned".
        /// </summary>
        static string If(bool on, string s) => on ? ", " + s : "";

        /// <summary>
        /// This string is what Observe compares to detect a change. "loot dropped" appears only
        /// when the loot was collected but is not held.
        /// </summary>
        public static string State(Thief t) => t._state + If(t.knockedDown, "down") + If(t.stunned, "stunned") + If(t.slowed, "slowed") + If(t.LootHeld, "carrying loot")
            + If(t.LootCollected && !t.LootHeld, "loot dropped") + If(NPCManager.knockedOutNPCs.Contains(t), "near death") + If(t.dead, "eaten");

        /// <summary>
        /// A change in any of these global counters makes Observe print a line. Dirt is kept out of
        /// this string, so dirt changes alone print nothing.
        /// </summary>
        static string Counters() => $"live {NPCManager.liveNPCs.Count}, near death {NPCManager.knockedOutNPCs.Count}, valuables taken "
            + $"{Sys.ValuablesTaken}/{Sys.ValuablesInitial}, escaped {Sys.NumThievesEscaped}, cleaning {Sys.IsFinalCleaningPhase}, over {Sys.GameOver}";

        public static bool Run(float seconds, Func<bool> until = null)
        {
            // Observe runs on every frame before the condition is checked. With a null until, the
            // condition never holds, so the full time runs and the result is whatever RunUntil
            // gives for an unmet condition.
            bool met = Engine.RunUntil(() => { Observe(); return until != null && until(); }, seconds);
            // One more Observe after RunUntil returns, so the state as the caller sees it is also
            // recorded.
            Observe();
            return met;
        }

        static void Observe()
        {
            // Without a GameSystem instance, Counters would dereference null, so nothing is
            // observed.
            if (Sys == null) return;
            // Takes the union of live, knocked-out and already watched thieves, deduplicated and
            // without null entries such as an eaten thief. ToList snapshots it, so adding to
            // watched inside the loop does not change a collection that is being enumerated.
            foreach (var t in NPCManager.liveNPCs.Concat(NPCManager.knockedOutNPCs).Concat(watched.Keys).Distinct().Where(t => t != null).ToList())
            {
                // The id is read before the insert, so the first thief seen gets 1 and the second
                // gets 2.
                if (!watched.TryGetValue(t, out var w)) watched[t] = w = new Seen { id = watched.Count + 1 };
                // Only transitions are stored. Frames reading looting, looting, searching give
                // [looting, searching], which is what the Skip(mark) checks in ThiefRound rely on.
                if (w.states.Count == 0 || w.states[^1] != t._state) w.states.Add(t._state);
                string now = State(t);
                // Prints only when the State string changes. Suspicion, spotting or health
                // changing alone print nothing.
                if (now != w.line) Say($"thief {w.id} ({t.route?.RoomKey}) {now}; suspicion {t.Suspicion:0}, spotting {t.SpottingLevel:0}, health {t.Health:0}");
                w.line = now;
            }
            string c = Counters();
            if (c != counters) Say($"{c}; dirt {Sys.DirtAmt} (overall {Sys.DirtOverallAmt})");
            counters = c;
        }

        /// <summary>Play.StartLevel, then frames until that many thieves are in.</summary>
        public static bool StartLevel(int level, int thieves)
        {
            // Resets the per-round state, so ids restart at 1 and results from an earlier round
            // cannot count toward Done.
            Jobs.Clear();
            watched.Clear();
            counters = null;
            if (!Play.StartLevel(level)) return false;
            // Fails unless the requested number of thieves is live within 30 s.
            return Run(30f, () => NPCManager.liveNPCs.Count >= thieves);
        }

        /// <summary>
        /// Signed angle in degrees from the vacuum's heading to the target, between -180 and 180.
        /// Atan2(x, z) puts 0 along +z. With the vacuum facing +z and the target at +x, this gives
        /// 90, so the target is to the right.
        /// </summary>
        static float Bearing(Vector3 target)
        {
            var d = target - Vacuum.transform.position;
            return Mathf.DeltaAngle(Vacuum.transform.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
        }

        /// <summary>Turns to the target, or also drives to within reach.</summary>
        public static bool Drive(Func<Vector3> target, float reach, bool forward = true, float maxSeconds = 10f, bool sprint = false)
        {
            if (sprint) Press("Sprint");
            bool done = Run(maxSeconds, () =>
            {
                float b = Bearing(target());
                // When driving, it is done at a floor distance of reach or less. In turn-only mode
                // (forward false), reach is ignored, and it is done once the bearing is within 3
                // degrees.
                bool there = forward ? Vector3.Distance(Flat(Vacuum.transform.position), Flat(target())) <= reach : Mathf.Abs(b) <= 3f;
                // Drives forward only while roughly facing the target (bearing under 30 degrees),
                // so a large turn happens on the spot first. It rotates while the bearing is
                // beyond 3 degrees.
                Buttons(forward && !there && Mathf.Abs(b) < 30f, !there && b > 3f, !there && b < -3f);
                return there;
            });
            // All held buttons are released whether or not the target was reached, and the 0.05 s
            // run lets the release reach the game.
            Buttons(false, false, false);
            Run(0.05f);
            if (sprint) Press("Sprint");
            return done;
        }

        static void Buttons(bool forward, bool right, bool left)
        {
            RewiredInput.SetButton("MoveForwardButton", forward);
            RewiredInput.SetButton("RotateRightButton", right);
            RewiredInput.SetButton("RotateLeftButton", left);
        }

        /// <summary>
        /// The short run after the tap gives the game frames to read the input before the next
        /// step.
        /// </summary>
        public static void Press(string action) { RewiredInput.TapButton(action); Run(0.05f); }

        /// <summary>The HUD's loot icons shown, by sprite.</summary>
        public static string LootIcons() => string.Join(" ", Engine.GetField<UnityEngine.UI.Image[]>(InGameUI.Instance, "_lootIcons")
            .Where(i => i.gameObject.activeSelf).Select(i => i.sprite == null ? "none" : i.sprite.name));

        /// <summary>
        /// The nearest live thief to the vacuum. First throws when no thief is live.
        /// </summary>
        public static Thief Nearest() => NPCManager.liveNPCs.OrderBy(t => Vector3.Distance(t.transform.position, Vacuum.transform.position)).First();

        /// <summary>
        /// A round passes only when every recorded job passed and no exception was counted.
        /// </summary>
        public static bool Done()
        {
            Say($"errors {Engine.ExceptionCount}");
            return Jobs.Values.All(v => v) && Engine.ExceptionCount == 0;
        }
    }

    public static partial class Play
    {
        /// <summary>Level 1: a camera pops up; a thrown knife downs a thief, which is eaten; a honk
        /// lures the other, left to loot, leaving mud.</summary>
        public static bool ThiefRound()
        {
            // One thief is enough here, because its spawn locates the camera that should pop up.
            if (!K.StartLevel(1, 1)) return false;
            var sys = GameSystem.Instance;
            var cam = sys.CurrentlyActiveCamera;
            // The room camera closest to the first thief's spawn. The pop-up counts only if that
            // camera is the active, enabled one.
            var nearest = sys.RoomCameras.OrderBy(c => Vector3.Distance(c.transform.position, NPCManager.liveNPCs[0].route.Spawn.position)).First();
            bool popped = cam != null && cam.enabled && cam == nearest;
            K.Run(30f, () => NPCManager.liveNPCs.Count >= 2);
            cam = sys.CurrentlyActiveCamera;
            // Times how long the feed active after the second thief arrives stays on. The job
            // needs more than 4.9 s.
            float on = Time.time;
            K.Run(6f, () => !cam.enabled);
            K.Job("camera pops up", popped && !cam.enabled && Time.time - on > 4.9f, $"{nearest.name} on at the first spawn; the last feed off after {Time.time - on:0.0} s");

            var vacuum = K.Vacuum;
            // The thief nearest the vacuum is kept for the honk, and the other one takes the
            // knife.
            var lured = K.Nearest();
            var other = NPCManager.liveNPCs.First(t => t != lured);
            var knife = Engine.Live<Knife>().First(k => k.gameObject.activeInHierarchy);
            // Gets within 0.45 of the visible knife and sucks it up.
            K.Drive(() => knife.transform.position, 0.45f);
            K.Press("Suck");
            K.Run(60f, () => other._state == S.looting);
            // Reach 0 with forward false only turns the vacuum to face the thief.
            K.Drive(() => other.transform.position, 0f, forward: false);
            K.Press("Suck");
            K.Say($"the vacuum throws the {vacuum.EatenObject?.name} at {K.Name(other)}");
            K.Press("Shoot");
            // The && stops early: if no knockdown comes within 3 s, the ragdoll parts are not
            // checked. A ragdoll needs the animator off, every collider on and every rigidbody
            // non-kinematic.
            bool ragdoll = K.Run(3f, () => other.knockedDown) && !other.Anims.enabled && other.cols.All(c => c.enabled) && other.rigids.All(r => !r.isKinematic);
            bool nearDeath = K.Run(1f, () => NPCManager.knockedOutNPCs.Contains(other));
            K.Job("knocked down", ragdoll, $"the knife downed {K.Name(other)}: ragdoll on, animator off, health {other.Health:0}");

            // The thief's Spine hit box gives a body point for the vacuum to drive into.
            var limb = other.HitBoxes.First(b => b != null && b.name == "Spine");
            float energy = vacuum._energyPercentage;
            int dirt = sys.DirtOverallAmt;
            K.Drive(() => limb.transform.position, 0.1f, sprint: true);
            // A destroyed thief compares equal to null, which is how being eaten is seen.
            bool eaten = K.Run(4f, () => other == null);
            // Passes only if the thief was near death, then vanished and left the knocked-out
            // list, energy rose by at least 0.349, and overall dirt grew.
            K.Job("eaten", nearDeath && eaten && NPCManager.knockedOutNPCs.Count == 0 && vacuum._energyPercentage >= energy + 0.349f && sys.DirtOverallAmt > dirt,
                $"eaten on a touch: energy {energy:0.00} -> {vacuum._energyPercentage:0.00}, dirt +{sys.DirtOverallAmt - dirt}");

            // Honk 3 units from the thief, then slip off sideways, out of sight.
            var at = lured.transform.position;
            // A point 3 units from the thief, on the vacuum's side. With the thief at (0,0,0) and
            // the vacuum at (10,0,0), the spot is (3,0,0).
            var spot = at + K.Flat(vacuum.transform.position - at).normalized * 3f;
            K.Drive(() => spot, 0.2f, sprint: true);
            var honkAt = vacuum.transform.position;
            K.Say($"honk, {Vector3.Distance(lured.transform.position, honkAt):0.0} from {K.Name(lured)}");
            // The length of the state history before the honk, so only the states after it are
            // compared.
            int mark = K.States(lured).Count;
            K.Press("Honk");
            // Checked straight after the tap's 0.05 s. The search spot must match the honk
            // position within 0.1 on the floor.
            bool heard = lured._state == S.searching && Vector3.Distance(K.Flat(lured.SearchLocation), K.Flat(honkAt)) < 0.1f;
            // Cross(up, spot - at) is horizontal and at right angles to the thief's direction.
            // With spot - at = (3,0,0), it is (0,0,-3), so the vacuum drives 5.5 units along -z.
            K.Drive(() => spot + Vector3.Cross(Vector3.up, spot - at).normalized * 5.5f, 0.3f);
            K.Run(15f, () => K.States(lured).Skip(mark).Contains(S.neutral));
            // The first three states after the honk must be exactly searching, lookingForRoomba,
            // neutral.
            var states = K.States(lured).Skip(mark).Take(3).ToList();
            K.Job("hears a sound", heard && states.SequenceEqual(new[] { S.searching, S.lookingForRoomba, S.neutral }),
                string.Join(" -> ", states));

            K.Run(40f, () => lured.LootHeld);
            // Half a second for the HUD to show the pickup before the icons are read.
            K.Run(0.5f);
            string icons = K.LootIcons();
            // The loot carry needs a speed of exactly 0.6, the patrol target at the spawn, the
            // camera feed on, exactly one LootCarried icon, and LootSafe as the last icon.
            K.Job("takes the loot", lured.LootHeld && lured.route.LootCollected && lured.Agent.speed == 0.6f && lured.PatrolTarget == lured.route.Spawn && sys.CurrentlyActiveCamera.enabled
                && icons.Split(' ').Count(i => i == "LootCarried") == 1 && icons.EndsWith("LootSafe"),
                $"{K.Name(lured)} took the {lured.route.RoomKey} loot ({sys.CurrentlyActiveCamera.name} on), carries it at {lured.Agent.speed}; HUD loot: {icons}");
            // The count of mud prints comes from the ThiefEvents component on the thief's animator
            // object.
            int prints = lured.Anims.GetComponent<ThiefEvents>().mudSpawned;
            K.Job("mud prints", prints > 0 && sys.DirtOverallAmt > 3, $"{K.Name(lured)} left {prints} mud prints; dirt {sys.DirtAmt}, overall {sys.DirtOverallAmt}");
            return K.Done();
        }

        /// <summary>Seen sprinting, the vacuum is chased and kicked.</summary>
        public static bool ThiefChase()
        {
            if (!K.StartLevel(1, 2)) return false;
            var vacuum = K.Vacuum;
            var thief = K.Nearest();
            // Waits for looting first, so the approach starts from a thief whose suspicion should
            // still be 0.
            K.Run(30f, () => thief._state == S.looting);
            float before = thief.Suspicion;
            // Aims 1.5 units along the thief's head direction, which puts the vacuum in front of
            // its face.
            K.Drive(() => thief.transform.position + thief.Head.forward * 1.5f, 0.3f, sprint: true);
            bool alert = K.Run(5f, () => thief._state == S.fullyAlert);
            var meter = thief.SuspicionMeter;
            // Full alert needs a full red meter, the threat icon shown, and 1 among
            // NPCManager.ThiefThreat.
            K.Job("sees the vacuum", before == 0 && alert && thief.playerIsThreat && thief.ThreatIcon.enabled && meter.fillAmount == 1f && meter.color.Equals(Color.red) && NPCManager.ThiefThreat.Contains(1),
                $"suspicion {before:0} -> {thief.Suspicion:0}, threats [{string.Join(",", NPCManager.ThiefThreat)}]");
            int health = vacuum.health;
            // Any drop in the vacuum's health within 6 s counts as the kick.
            bool hit = K.Run(6f, () => vacuum.health < health);
            K.Job("chases and kicks", hit && thief.attacking, $"kicked: vacuum health {health} -> {vacuum.health}");
            return K.Done();
        }

        /// <summary>Level 2, three thieves, three rooms; one blown over (Thief.BlowAway, as the
        /// explosive calls it) drops its loot and takes it again; all escape and the round is lost.</summary>
        public static bool ThiefEscape()
        {
            if (!K.StartLevel(2, 3)) return false;
            var sys = GameSystem.Instance;
            var thief = NPCManager.liveNPCs[0];
            // Waits for the first live thief to pick up its loot, then 1 s more before it is blown
            // over.
            K.Run(60f, () => thief.LootHeld);
            K.Run(1f);
            thief.BlowAway(Vector3.right);
            // A drop means the loot is no longer held but still collected, the route's loot object
            // is the thief's loot collider, and the loot's rigidbody is no longer kinematic.
            bool dropped = K.Run(1f, () => !thief.LootHeld && thief.LootCollected && thief.route.LootObj == thief.LootCol.transform && !thief.LootRigid.isKinematic);
            bool again = K.Run(15f, () => thief.LootHeld);
            K.Job("takes the loot", dropped && again, $"{K.Name(thief)} dropped the loot and took it again");
            var taken = new List<int>();
            string icons = null;
            K.Run(90f, () =>
            {
                while (taken.Count < sys.NumThievesEscaped) taken.Add(sys.ValuablesTaken);
                // Icons are read only while the game is not over, so the last value is the HUD
                // from just before the final escape.
                if (!sys.GameOver) icons = K.LootIcons();
                return sys.GameOver;
            });
            // Loss needs all three thieves escaped with every valuable, game over outside the
            // cleaning phase, and no thief left live.
            K.Job("escapes with the loot", sys.NumThievesEscaped == 3 && sys.ValuablesTaken == sys.ValuablesInitial && sys.GameOver && !sys.IsFinalCleaningPhase && NPCManager.liveNPCs.Count == 0
                && icons.StartsWith("LootTaken") && !icons.Contains("LootSafe"),
                $"escapes at [{string.Join(", ", taken)}] of {sys.ValuablesInitial} taken: {GameUI.Instance.CurrentMenuDisplay}; HUD loot before the last escape: {icons}");
            return K.Done();
        }

        /// <summary>A bump trips a thief; each trap's call (as the traps make it); the vacuum rams it, and it stands up where it fell, inside the house, and kicks the vacuum again.</summary>
        public static bool ThiefTraps()
        {
            if (!K.StartLevel(1, 2)) return false;
            var thief = K.Nearest();
            var anims = thief.Anims;
            K.Run(30f, () => thief._state == S.looting);
            K.Drive(() => thief.transform.position, 0.2f);
            // The bump must set the animator's "trip" trigger without knocking the thief down.
            bool trip = AnimatorHost.TriggersSet(anims).Contains("trip") && !thief.knockedDown;
            // Backs off to a point 3 units behind the thief before the traps.
            K.Drive(() => thief.transform.position - thief.transform.forward * 3f, 0.3f);

            var seen = new List<string>();
            // act may be null for a step that only waits. after is a minimum elapsed time counted
            // from this call, which is the end of the previous step.
            void Trap(string call, Action act, float seconds, Func<bool> check, float after = 0f)
            {
                float from = Time.time;
                act?.Invoke();
                // "NOT SEEN" if the check did not hold in time, or held before after seconds had
                // passed. For example, the stun step needs !stunned within 4.5 s but not before
                // 2.9 s.
                seen.Add($"{call} {(K.Run(seconds, check) && Time.time - from >= after ? "ok" : "NOT SEEN")}");
                K.Say($"{call}: {K.State(thief)}");
            }
            Trap("Stun", thief.Stun, 0.2f, () => thief.stunned && AnimatorHost.GetBool(anims, "stunned") && thief.deafBlind);
            Trap("stun over in 3-4 s", null, 4.5f, () => !thief.stunned, 2.9f);
            // Freezing must cap the agent speed at 0.6 and set the material's frost strength to 1.
            Trap("Freeze(true)", () => thief.Freeze(true), 0.2f, () => thief.slowed && thief.Agent.speed <= 0.6f && thief.Rend.material.GetFloat("_FrostStrength") == 1f);
            Trap("Freeze(false), 4 s", () => thief.Freeze(false), 5f, () => !thief.slowed, 3.9f);
            Trap("Shower(true)", () => thief.Shower(true), 0.1f, () => AnimatorHost.GetBool(anims, "agony"));
            Trap("Shower(false)", () => thief.Shower(false), 0.1f, () => !AnimatorHost.GetBool(anims, "agony"));
            Trap("SlipOver", thief.SlipOver, 0.3f, () => AnimatorHost.GetBool(anims, "Slip") && !thief.knockedDown);
            Trap("slips down", null, 1f, () => thief.knockedDown);
            // Standing up must take at least 5 s from the end of the "slips down" step.
            Trap("up after 5 s", null, 7f, () => !thief.knockedDown, 5f);
            Trap("BlowAway", () => thief.BlowAway(Vector3.left * 5f), 0.1f, () => thief.knockedDown);
            Trap("up", null, 7f, () => !thief.knockedDown);
            K.Job("trap effects", seen.All(x => x.EndsWith("ok")), string.Join("; ", seen));

            var other = NPCManager.liveNPCs.First(t => t != thief);
            // Up where its hips lay, it walks back down onto the floor, where the vacuum can ram it.
            K.Run(30f, () => thief.transform.position.y < 0.05f);
            // Drops on the floor, and those the vacuum has cleaned up (each plays its clean sound).
            int Blood() => Engine.Live<Dirt>().Count(d => d._type == Dirt.DirtType.blood && d.gameObject.activeInHierarchy)
                + AudioHost.Played.Count(p => p.clip.StartsWith("CleanBlood"));
            // Blood counts active blood dirt plus each clean-blood sound played. The difference
            // after the ram therefore still counts drops the vacuum has already cleaned up.
            int blood = Blood();
            float health = thief.Health, otherHealth = other.Health;
            K.Say($"the vacuum rams {K.Name(thief)}");
            Play.FullEnergy();
            // Stops 2.5 units from the thief, on the vacuum's side, for a run-up, trying for at
            // most 3 s.
            K.Drive(() => thief.transform.position + K.Flat(K.Vacuum.transform.position - thief.transform.position).normalized * 2.5f, 0.3f, maxSeconds: 3f);
            // As if come over to look: the other thief is set down 2.5 units beside it, seen from the vacuum.
            other.transform.position = thief.transform.position + Vector3.Cross(Vector3.up, K.Flat(thief.transform.position - K.Vacuum.transform.position)).normalized * 2.5f;
            var hitAt = thief.transform.position;
            Play.RamAt(thief);
            // RamAt watches 1 s after the hit: by then the other's suspicion has gone its own way from 100 (the full
            // alert), but its spotting holds at 100; limbs meeting the vacuum can lengthen the knockdown, each time with
            // 20 damage more.
            float downAt = Time.time - 1f;
            // Needs the ram to knock the thief down with the animator off and at least 20 damage,
            // and the other thief's spotting at 100.
            bool knocked = thief.knockedDown && !anims.enabled && thief.Health <= health - 20 && other.SpottingLevel == 100f;
            int spilt = Blood() - blood;
            // Each 20 damage spills 4 drops; the ram's hit stop also blows over a thief within 1 unit of the vacuum.
            float hurt = thief.Health, damage = health - hurt + otherHealth - other.Health;
            bool up = K.Run(7f, () => !thief.knockedDown);
            // Time from the hit (downAt) to standing, which must exceed 5 s.
            float upAfter = Time.time - downAt;
            // Up where its hips came to rest: its limbs back around it, inside the house, and it sees and kicks the vacuum again.
            Engine.Step();
            var stood = thief.transform.position;
            // The farthest collider from the thief's root. Under 2 means its limbs gathered back
            // around it.
            float limbs = thief.GetComponentsInChildren<Collider>().Max(c => Vector3.Distance(c.transform.position, stood));
            // Inside means within 10 units of the origin on x and z, less than 3 floor units from
            // the hit, and on the floor.
            bool inside = Mathf.Abs(stood.x) < 10f && Mathf.Abs(stood.z) < 10f && K.Flat(stood - hitAt).magnitude < 3f && stood.y < 0.05f && limbs < 2f;
            bool kicks = up && Play.GetKicked(thief);
            K.Job("knocked down", trip && knocked && spilt == damage / 5 && up && anims.enabled && thief.Agent.enabled && upAfter > 5f && inside && kicks,
                $"trip; ram: health {health:0} -> {hurt:0}, {spilt} blood drops, other alerted, up after {upAfter:0.0} s, "
                + $"{K.Flat(stood - hitAt).magnitude:0.0} m from the hit at ({stood.x:0.0}, {stood.y:0.00}, {stood.z:0.0}), limbs within {limbs:0.0} m; kicks the vacuum again {kicks}");
            return K.Done();
        }
    }
}
