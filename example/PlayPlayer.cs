// Play-throughs of the player and the traps: the vacuum driven with its Rewired actions in a level.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;

namespace Example
{
    public static partial class Play
    {
        static Player Vacuum => Player.Instance;

        /// <summary>Starts a level from the main menu (Play.StartLevel); true once the vacuum and the HUD are in it.</summary>
        public static bool IntoPlayerLevel(int level)
        {
            bool started = StartLevel(level) && Engine.RunUntil(() => Player.Instance != null && InGameUI.Instance != null && InGameUI.Instance.isActiveAndEnabled, 5f);
            Engine.Step();
            return started;
        }

        public static string PlayerState()
        {
            var p = Vacuum;
            if (p == null) return "no vacuum";
            var held = p.EatenObject != null ? $", {p.EatenObject.name} {(p.IsHoldingItemOut ? "held out" : "inside")}" : "";
            return $"at ({p.transform.position.x:0.00}, {p.transform.position.z:0.00}) facing {p.transform.eulerAngles.y:0}°, speed {p._rigidbody.velocity.magnitude:0.0}, "
                + $"{p.CurrentMoveState}/{p.CurrentMoveSpeed}, health {p.health}, energy {p._energyPercentage:0.00}{(p.isHiding ? ", hiding" : "")}{(p.IsHacking ? ", hacking" : "")}{held}";
        }

        public static string Counters() =>
            $"traps activated {GameSystem.Instance.TrapsActivated}, successful {GameSystem.Instance.TrapsSuccessful}; thieves: "
            + string.Join("; ", NPCManager.liveNPCs.Select(Of));

        static string Of(Thief t) => t == null ? "none" : $"{t.route?.RoomKey} {t._state}{(t.knockedDown ? " down" : "")}{(t.slowed ? " slowed" : "")}{(t.stunned ? " stunned" : "")} hp {t.Health}";

        /// <summary>Runs frames (the level's engine part sends the animation events, a kick's Damage among them).</summary>
        public static bool Run(float seconds, Func<bool> until = null) => Engine.RunUntil(() => until != null && until(), seconds);

        /// <summary>Holds an action's button for a time, then lets go; with no time, taps it and runs the frame that reads it.</summary>
        public static void Press(string action, float seconds = 0f)
        {
            if (seconds > 0f) RewiredInput.SetButton(action, true); else RewiredInput.TapButton(action);
            Run(seconds);
            if (seconds > 0f) RewiredInput.SetButton(action, false);
            Engine.Step();
            Engine.Step();
        }

        static float Bearing(Vector3 target)
        {
            var d = target - Vacuum.transform.position;
            return Mathf.DeltaAngle(Vacuum.transform.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
        }

        static void Steer(Vector3 target, bool forward)
        {
            float bearing = Bearing(target);
            RewiredInput.SetButton("MoveForwardButton", forward);
            RewiredInput.SetButton("RotateRightButton", bearing > 3f);
            RewiredInput.SetButton("RotateLeftButton", bearing < -3f);
        }

        static void LetGo()
        {
            Steer(Vacuum.transform.position + Vacuum.transform.forward, false);
            Engine.Step();
        }

        /// <summary>Steers with the rotate buttons until the vacuum faces the target (within 3°).</summary>
        public static bool TurnTo(Vector3 target, float maxSeconds = 5f)
        {
            bool done = Run(maxSeconds, () => { Steer(target, false); return Mathf.Abs(Bearing(target)) <= 3f; });
            LetGo();
            return done;
        }

        /// <summary>Turns to the target, then drives forward, steering, until within reach of it.</summary>
        public static bool DriveTo(Vector3 target, float reach = 0.3f, float maxSeconds = 15f)
        {
            TurnTo(target);
            target.y = Vacuum.transform.position.y;
            bool done = Run(maxSeconds, () =>
            {
                bool there = Vacuum == null || Flat(Vacuum.transform.position, target) <= reach;
                if (!there) Steer(target, true);
                return there;
            });
            if (Vacuum != null) LetGo();
            return done;
        }

        public static T Device<T>() where T : Hackable => Engine.Live<T>().First();

        /// <summary>Hack, the pointer on the device (its screen point), ConfirmHack, Hack again; true if a use counted.</summary>
        public static bool HackDevice(Hackable device, bool leave = true)
        {
            if (!Vacuum.IsHacking) Press("Hack");
            var screen = Camera.main.WorldToScreenPoint(device.GetComponent<Collider>().bounds.center);
            RewiredInput.PointerPosition = new Vector2(screen.x, screen.y);
            Engine.Step();
            int before = GameSystem.Instance.TrapsActivated;
            Press("ConfirmHack");
            if (leave) Press("Hack");
            return GameSystem.Instance.TrapsActivated > before;
        }

        /// <summary>Waits until a thief that is up stands within a distance of a point.</summary>
        public static Thief WaitForThief(Vector3 point, float distance, float maxSeconds = 60f, bool grounded = false)
        {
            Thief found = null;
            Run(maxSeconds, () => (found = NPCManager.liveNPCs.FirstOrDefault(t => !t.knockedDown && Flat(t.transform.position, point) < distance && (!grounded || t.transform.position.y < 0.05f))) != null);
            return found;
        }

        static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }

        /// <summary>Hacks a device when a thief comes near the spot its trap covers; the thief, or null if the hack failed.</summary>
        public static Thief TrapThief(Hackable device, Vector3 spot, float distance, float after = 1.5f)
        {
            var thief = WaitForThief(spot, distance);
            float health = thief == null ? 0 : thief.Health;
            int successful = GameSystem.Instance.TrapsSuccessful;
            bool hacked = thief != null && HackDevice(device);
            if (hacked) Run(after, () => thief.knockedDown);
            Say($"{Time.time:0.0} s, {device.GetType().Name} hacked as a thief came: {hacked}; that thief {Of(thief)}"
                + $" (health -{health - (thief == null ? 0 : thief.Health)}, successful traps +{GameSystem.Instance.TrapsSuccessful - successful}); {Counters()}");
            return hacked ? thief : null;
        }

        /// <summary>The loose blades fall; the physics reports their contact with the thief below.</summary>
        public static void DropFanOn(CeilingFan fan, Thief thief)
        {
            Run(2f, () => !fan.Fan.isKinematic);
            Run(1.5f, () => thief.knockedDown);
            Say($"The blades fall on it: thief down {thief.knockedDown}, blades at {fan.Fan.transform.position.y:0.00} m; {Counters()}");
        }

        /// <summary>Drives into a dead thief's leg: its KillBox has the vacuum eat it.</summary>
        public static bool EatDownedThief(Thief thief)
        {
            if (!Run(3f, () => thief.Health <= 0)) return false;
            var leg = thief.HitBoxes.First(b => b.name == "LeftLeg");
            DriveTo(leg.transform.position, 0.1f, 6f);
            Run(2f);
            Say($"Drove into its leg: eaten {thief == null}; {PlayerState()}");
            return thief == null;
        }

        /// <summary>The vacuum drives over the blood stains the blood camera painted; the coverage read back falls,
        /// and its fall gives energy.</summary>
        public static bool CleanBlood()
        {
            var stains = LevelHost.Current.Stains;
            Run(0.5f);
            float clean = BloodMaster.Instance.PercentClean, energy = Vacuum._energyPercentage;
            int painted = stains.Count;
            Say($"{Time.time:0.0} s, blood on the floor: {painted} stains, blood {clean:0.0} % clean; mud prints {Engine.Live<ThiefEvents>().Sum(e => e.mudSpawned)}");
            for (int i = 0; i < 20 && stains.Count > 0; i++)
                DriveTo(stains.OrderBy(s => Flat(s, Vacuum.transform.position)).First(), 0.3f, 5f);
            Run(0.5f);
            Say($"{Time.time:0.0} s, driven over them: {stains.Count} stains left, blood {BloodMaster.Instance.PercentClean:0.0} % clean; {PlayerState()}");
            return painted > 0 && clean < 100f && stains.Count == 0 && BloodMaster.Instance.PercentClean == 100f && Vacuum._energyPercentage > energy;
        }

        /// <summary>Charge primes the ram, the vacuum aims, Charge again fires it with the target a clear run ahead.</summary>
        static void FireRam(Func<Vector3> target)
        {
            Func<float> dist = () => Flat(target(), Vacuum.transform.position);
            if (dist() < 2f) DriveTo(Vacuum.transform.position + (Vacuum.transform.position - target()).normalized * 3f, 0.3f, 2f);
            Press("Charge");
            Say($"{Time.time:0.0} s, {dist():0.0} from the target, Charge released: {PlayerState()}");
            Run(5f, () =>
            {
                Steer(target(), false);
                if (Vacuum.ChargeSpeed < Player.ChargeMaxSpeed || Mathf.Abs(Bearing(target())) > 5f || dist() < 1f) return false;
                LetGo();
                RewiredInput.TapButton("Charge");
                return true;
            });
            LetGo();
        }

        public static void RamAt(Thief thief)
        {
            FireRam(() => thief.transform.position);
            Run(1f);
            Say($"Charge again, the ram: thief {Of(thief)}; {PlayerState()}");
        }

        /// <summary>A ram at full energy fired south through the bathroom, at nothing: true if it ends at the outer wall.</summary>
        public static bool RamTheWall()
        {
            DriveTo(new Vector3(8.5f, 0, -1f), 0.2f);
            FullEnergy();
            FireRam(() => new Vector3(8.5f, 0, -20f));
            bool rammed = Run(1f, () => Vacuum.CurrentMoveState == Player.MovementState.Ramming);
            Run(5f, () => Vacuum.CurrentMoveState != Player.MovementState.Ramming);
            Say($"{Time.time:0.0} s, a ram south at nothing: {PlayerState()}");
            return rammed && Vacuum.CurrentMoveState == Player.MovementState.Idle && Vacuum.transform.position.z > -10.5f;
        }

        /// <summary>Drives up to the soap bar and sucks it up. Whatever lies in front is hit first: a slippery patch is
        /// sucked up (then held out and dropped away from the soap), a mud print takes the cast; the vacuum then backs off and
        /// comes from another side.</summary>
        public static void SuckUpSoap(SoapBar soap)
        {
            for (int tries = 0; tries < 4; tries++)
            {
                DriveTo(soap.transform.position, 0.6f);
                Press("Suck");
                Run(0.5f);
                if (Vacuum.EatenObject == soap.gameObject) return;
                Press("MoveBackwardButton", 0.6f);
                var side = Vacuum.transform.position - soap.transform.position;
                side.y = 0;
                if (Vacuum.EatenObject != null)
                {
                    TurnTo(Vacuum.transform.position + side);
                    Press("Suck");
                    Press("Suck");
                    Run(0.5f);
                }
                DriveTo(soap.transform.position + Quaternion.Euler(0, 90f, 0) * side.normalized * 1.2f, 0.2f);
            }
        }

        /// <summary>The debug build's P key (the game's own) tops the energy up.</summary>
        public static void FullEnergy()
        {
            Engine.DebugBuild = true;
            Engine.TapKey(KeyCode.P);
            Run(0.1f);
            Engine.DebugBuild = false;
            Say($"The debug build's P key: {PlayerState()}; ram prompt shown {Shown("_ramLabel")}, roombo music {MusicManager.Instance.FullRoombo}");
        }

        /// <summary>Drives under the sofa; true if hiding there.</summary>
        public static bool Hide()
        {
            DriveTo(Engine.Live<HideTrigger>().First(h => h.transform.parent.name == "Sofa").transform.position, 0.2f);
            Run(0.5f);
            Say($"Under the sofa: {PlayerState()}; vignette {Engine.GetField<UnityEngine.Rendering.PostProcessing.Vignette>(FollowCamera.Instance, "m_Vignette").intensity.value:0.00}; {Counters()}");
            return Vacuum.isHiding;
        }

        /// <summary>Drives onto the charging station, faces along it and waits 2.5 s.</summary>
        public static void Dock()
        {
            var station = Engine.Live<ChargingStation>().First();
            DriveTo(station.transform.position, 0.2f);
            TurnTo(station.transform.position + station.transform.forward * 10f);
            Run(2.5f);
            Say($"Docked at the station: {PlayerState()}; in range {station.playerInRange}");
        }

        public static Thief FirstLooting()
        {
            Thief thief = null;
            Run(60f, () => (thief = NPCManager.liveNPCs.FirstOrDefault(t => t._state == Thief.State.looting)) != null);
            return thief;
        }

        /// <summary>Drives in front of a thief until it is fully alert and kicks.</summary>
        public static bool GetKicked(Thief thief)
        {
            int health = Vacuum.health;
            Run(10f, () => !thief.knockedDown && !thief.stunned);
            float honkAt = Time.time + 5f;
            bool alert = Run(15f, () =>
            {
                var ahead = thief.transform.position + thief.transform.forward * 1.5f;
                bool far = Flat(Vacuum.transform.position, ahead) > 0.4f;
                Steer(far ? ahead : thief.transform.position, far);
                // Not seen in 5 s (a wall between them): a honk brings the thief to look.
                if (Time.time > honkAt)
                {
                    honkAt = float.MaxValue;
                    RewiredInput.TapButton("Honk");
                }
                return thief._state == Thief.State.fullyAlert;
            });
            LetGo();
            Run(10f, () => Vacuum.health < health);
            Say($"{Time.time:0.0} s, in front of a thief: it is {thief._state} and kicks: {PlayerState()}; health icons shown {HealthIcons}");
            return Vacuum.health < health;
        }

        /// <summary>The round on level 3: drive, suck up the soap; the fan (its blades then blink out) and fireplace
        /// catch a thief, each hurting it once; the vacuum cleans its blood off the floor for energy; kicked, hide,
        /// recharge; a honk brings a thief: distraction, the soap thrown at it, the ram fells it, and it is eaten.</summary>
        public static bool PlayerRound()
        {
            bool started = IntoPlayerLevel(3);
            Say($"Level {GameUI.CurrentLevel}: tutorial shown {InGameUI.Instance.TutorialActive}; vacuum {PlayerState()}");
            Press("MoveForwardButton", 1f);
            Say($"Forward held 1 s: {PlayerState()}");
            Press("RotateRightButton", 0.45f);
            Say($"Rotate right held 0.45 s: {PlayerState()}");
            Press("Sprint");
            RewiredInput.SetAxis("Move Vertical", -1f);
            RewiredInput.SetAxis("Rotate Horizontal", -1f);
            Run(0.5f);
            Say($"Sprint (prompt shown {Shown("_sprintLabel")}), stick back and left 0.5 s: {PlayerState()}");
            RewiredInput.SetAxis("Move Vertical", 0f);
            RewiredInput.SetAxis("Rotate Horizontal", 0f);
            bool drove = Vacuum.StartedMoving && Vacuum.isSprinting && !Shown("_sprintLabel");

            var soap = Engine.Live<SoapBar>().First();
            DriveTo(soap.transform.position, 0.6f);
            Press("Suck");
            Run(0.5f);
            Say($"Drove to the soap bar and sucked: {PlayerState()}; soap shown {soap.gameObject.activeSelf}");
            DriveTo(new Vector3(5, 0, 5), 0.3f);
            var fan = Device<CeilingFan>();
            var fanned = TrapThief(fan, LevelLayout.Node(1, 0), 1f, 0.6f);
            if (fanned != null && !fanned.knockedDown) DropFanOn(fan, fanned);
            var fire = TrapThief(Device<Fireplace>(), LevelLayout.Node(1, 1), 0.8f, 2f);
            Say($"The fallen blades: shown {fan.Fan.GetComponent<Renderer>().enabled}, hurt part left {fan.Fan.GetComponent<HurtOnCollision>() != null}");
            bool trapped = fanned != null && fire == fanned && fire.Health == 60 && !fan.Fan.GetComponent<Renderer>().enabled;
            bool blood = CleanBlood();
            FullEnergy();

            var bedroom = NPCManager.liveNPCs.FirstOrDefault(t => t.route.RoomKey == "bedroom");
            bool kicked = bedroom != null && GetKicked(bedroom);
            int hurt = Vacuum.health;
            bool hid = Hide();
            Dock();

            DriveTo(new Vector3(3f, 0, 5f), 0.2f);
            TurnTo(new Vector3(-5, 0, 5));
            var thief = WaitForThief(Vacuum.transform.position, 4.9f, 30f, grounded: true);
            Press("Honk");
            Say($"Honk: thief {Of(thief)}, heading to {thief.SearchLocation}");
            bool honked = Flat(thief.SearchLocation, Vacuum.transform.position) < 0.5f;
            trapped &= TrapThief(Device<Distraction>(), Device<Distraction>().transform.position, 2.5f, 0.5f) == thief;
            Run(10f, () => thief.stunned);
            Press("Suck");
            Say($"{Time.time:0.0} s, thief {Of(thief)}; Suck holds the soap out: {PlayerState()}");
            bool held = Vacuum.IsHoldingItemOut;
            TurnTo(thief.transform.position);
            Press("Shoot");
            Say($"Thrown at it: soap speed {soap.GetComponent<Rigidbody>().velocity.magnitude:0.0}; {PlayerState()}");
            Run(1f);
            Say($"A second later: thief {Of(thief)}; soap patches {SoapPatches}");
            float health = thief.Health;
            RamAt(thief);
            bool rammed = thief.Health < health && Vacuum._energyPercentage < 0.5f;
            bool ate = EatDownedThief(thief);

            Say($"Errors: {Engine.ExceptionCount}");
            return started && drove && held && honked && blood && rammed && ate && trapped && kicked && hid && Vacuum.health > hurt && Engine.ExceptionCount == 0;
        }

        /// <summary>On level 2: a ram at nothing ends at the outer wall; three kicks; the death zoom, the vacuum's end, the death sting, the lost round. (Then
        /// BloodMaster and Thief updates throw each frame on the missing Player.Instance, as written.)</summary>
        public static bool PlayerDeath()
        {
            bool started = IntoPlayerLevel(2);
            Press("Sprint");
            bool wall = RamTheWall();
            GetKicked(FirstLooting());
            Run(15f, () => Vacuum.health == 1);
            Say($"Kicked again: {PlayerState()}");
            int errors = Engine.ExceptionCount, played = AudioHost.Played.Count;
            Run(15f, () => Vacuum._PreDeath);
            Say($"{Time.time:0.0} s, the last kick: pre-death {Vacuum._PreDeath}, health {Vacuum.health}, time scale {Time.timeScale}, death zoom {Engine.GetField<bool>(FollowCamera.Instance, "zooming")}");
            Run(1.5f, () => Player.Instance == null);
            Say($"{Time.time:0.0} s: vacuum gone {Player.Instance == null}, game over {GameSystem.Instance.GameOver}, health icons {HealthIcons}");
            Run(2.5f, () => GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver);
            Say($"{Time.time:0.0} s: time scale {Time.timeScale}, menu {GameUI.Instance.CurrentMenuDisplay}, thieves {NPCManager.liveNPCs.Count}; sounds since the kick: {SoundsSince(played)}");
            Say($"Errors before the last kick: {errors}; after, the updates reading the vacuum throw each frame ({Engine.ExceptionCount - errors})");
            return started && wall && errors == 0 && Player.Instance == null && GameUI.Instance.CurrentMenuDisplay == GameUI.MenuDisplay.GameOver;
        }

        /// <summary>Where the vacuum waits (honking first or not), the device, its trap's spot and reach, the watch after.</summary>
        public record TrapCase(Vector3 Stand, Func<Hackable> Device, Func<Vector3> Spot, float Distance, float After = 1.5f, bool Honk = false, bool HideFirst = false);

        /// <summary>Devices hacked as a level's thieves pass their spots; true if every hack was used.</summary>
        public static bool Traps(int level, params TrapCase[] traps)
        {
            bool all = IntoPlayerLevel(level);
            Press("Sprint");
            foreach (var trap in traps)
            {
                // Hidden under the sofa until the thieves have calmed down, out of the sight of one just hurt.
                if (trap.HideFirst && Hide()) Run(30f, () => NPCManager.liveNPCs.All(t => t._state == Thief.State.neutral));
                DriveTo(trap.Stand, 0.3f);
                if (trap.Honk && WaitForThief(Vacuum.transform.position, 4.9f) != null) Press("Honk");
                if (trap.Device != null) all &= TrapThief(trap.Device(), trap.Spot(), trap.Distance, trap.After) != null;
            }
            bool dry = Run(20f, () => Engine.Live<Sprinkler>().All(d => Engine.GetField<GameObject>(d, "_activePuddle") == null));
            Run(1f);
            Say($"{Time.time:0.0} s: sprinkler puddles stepped in: {dry}; {Counters()}; errors {Engine.ExceptionCount}");
            return all && dry && Engine.ExceptionCount == 0;
        }

        /// <summary>On level 3: the fridge freezes the kitchen's thief, the coffee machine steams it, honks bring
        /// it through the swinging door, the window pane is launched at it; the door, hacked again, closes and reopens.</summary>
        public static bool KitchenTraps()
        {
            bool all = Traps(3,
                new TrapCase(new Vector3(-5f, 0, 5f), Device<Fridge>, () => LevelLayout.Node(0, 0), 1f),
                new TrapCase(new Vector3(-5f, 0, 5f), Device<CoffeeMachine>, () => LevelLayout.Node(0, 1), 0.8f, 1f),
                new TrapCase(new Vector3(-1f, 0, 5f), null, null, 0f, Honk: true),
                new TrapCase(new Vector3(1.8f, 0, 5f), Device<Door>, () => new Vector3(0.6f, 0, 4.9f), 0.6f, 1f, Honk: true),
                new TrapCase(new Vector3(-7.5f, 0, 2.5f), () => Engine.Live<HackableWindow>().First(w => w.transform.parent.name == "Window_Kitchen"), () => new Vector3(-8f, 0, 5f), 1.2f, HideFirst: true));
            var door = Device<Door>();
            var leaf = Engine.GetField<GameObject>(door, "_door").transform;
            DriveTo(new Vector3(1.8f, 0, 3f), 0.3f);
            float open = leaf.localEulerAngles.y;
            bool used = HackDevice(door);
            Run(1f);
            float closed = leaf.localEulerAngles.y;
            Run(5f);
            Say($"{Time.time:0.0} s, the door hacked again: used {used}, leaf at {open:0}°, closed to {closed:0}°, 5 s later at {leaf.localEulerAngles.y:0}°; uses left {door.HasUsesLeft}; errors {Engine.ExceptionCount}");
            return all && used && Mathf.Abs(Mathf.DeltaAngle(open, 0f)) > 90f && Mathf.Abs(Mathf.DeltaAngle(closed, 0f)) < 0.5f
                && Mathf.Abs(Mathf.DeltaAngle(leaf.localEulerAngles.y, open)) < 0.5f && !door.HasUsesLeft && Engine.ExceptionCount == 0;
        }

        /// <summary>On level 2: in the bathroom the washing machine floods a thief, the shower captures and steams it.</summary>
        public static bool BathroomTraps() => Traps(2,
            new TrapCase(new Vector3(5f, 0, -5f), Device<WashingMachine>, () => LevelLayout.Node(3, 0), 1f),
            new TrapCase(new Vector3(5f, 0, -5f), Device<Shower>, () => LevelLayout.Node(3, 1), 1f, 6f));

        /// <summary>On level 2: the sprinkler's puddle (laid out of earshot) trips the bathroom's thief, the air
        /// conditioner's frost slows the bedroom's, the explosive blows the lounge's away.</summary>
        public static bool MoreTraps() => Traps(2,
            new TrapCase(new Vector3(5f, 0, -4f), Device<Sprinkler>, () => LevelLayout.Spawn(3), 2f, 0.5f),
            new TrapCase(new Vector3(-5f, 0, -5f), Device<AirConditioner>, () => LevelLayout.Node(2, 0), 1f),
            new TrapCase(new Vector3(4f, 0, 3f), Device<Explosive>, () => Device<Explosive>().transform.position, 4f, 2f));

        /// <summary>On level 3: the soap bar, held out and dropped in the bedroom thief's way, falls to the floor and
        /// leaves a slippery patch beside it; the knife, dropped, falls to the floor and is sucked up again; shot at a thief it
        /// sticks and fells it; the bedroom's thief walks over the patch, slips and goes down; the soap bar held out and bumped
        /// into the wall leaves a patch each time, four in all, and is used up.</summary>
        public static bool KnifeAndSoap()
        {
            bool started = IntoPlayerLevel(3);
            Press("Sprint");
            var soap = Engine.Live<SoapBar>().First();
            Say($"The soap bar lies at {soap.transform.position}; slippery patches {SoapPatches}");
            SuckUpSoap(soap);
            DriveTo(LevelLayout.Entrance(2) + Vector3.forward * 2f, 0.2f);
            TurnTo(LevelLayout.Window(2));
            Press("Suck");
            Press("Suck");
            Run(1f);
            float dropped = soap.transform.position.y;
            Say($"{Time.time:0.0} s, soap held out and dropped in the bedroom thief's way: it fell to {soap.transform.position}; slippery patches at {PatchSpots}");
            int played = AudioHost.Played.Count;

            var knife = Engine.Live<Knife>().First(k => k.gameObject.activeInHierarchy);
            DriveTo(knife.transform.position, 0.6f);
            Press("Suck");
            Run(0.5f);
            Press("Suck");
            Press("Suck");
            Run(1f);
            float lying = knife.transform.position.y;
            DriveTo(knife.transform.position, 0.6f);
            Press("Suck");
            Run(0.5f);
            bool again = Vacuum.EatenObject == knife.gameObject;
            Say($"Knife sucked up, held out and dropped: it fell to {lying:0.00} m and is sucked up again {again}");
            Press("Suck");
            Say($"Knife held out: {PlayerState()}; its hurt part on {knife.GetComponent<HurtOnCollision>().enabled}");
            DriveTo(new Vector3(4f, 0, 3.5f), 0.3f);
            var thief = WaitForThief(LevelLayout.Node(1, 0), 1f);
            TurnTo(thief.transform.position);
            Press("Shoot");
            Run(1f);
            bool stuck = knife.transform.parent == thief.transform && thief.knockedDown;
            Say($"{Time.time:0.0} s, shot at a thief: knife in {knife.transform.parent?.name}; thief {Of(thief)}; {PlayerState()}");

            var bedroom = NPCManager.liveNPCs.FirstOrDefault(t => t.route.RoomKey == "bedroom");
            bool slipped = bedroom != null && Run(60f, () => AnimatorHost.GetBool(bedroom.Anims, "Slip")) && Run(1f, () => bedroom.knockedDown);
            Say($"{Time.time:0.0} s, the bedroom's thief walked over the patch: slipped {slipped} ({SoundsSince(played).Contains("ThiefSlip")}), thief {Of(bedroom)} at {bedroom?.transform.position}");

            SuckUpSoap(soap);
            DriveTo(new Vector3(1.5f, 0, 2f), 0.2f);
            TurnTo(new Vector3(-5f, 0, 2f));
            Press("Suck");
            Say($"Soap held out, facing the wall: {PlayerState()}");
            for (int i = 0; i < 4 && soap != null; i++)
            {
                Press("MoveForwardButton", 0.6f);
                Press("MoveBackwardButton", 0.6f);
                Say($"Bump {i + 1}: soap {(soap != null ? "left" : "used up")}, slippery patches {SoapPatches}; {PlayerState()}");
            }
            Run(1f);
            int squirts = AudioHost.Played.Count(p => p.clip == "SoapSquirt");
            Say($"Patches spawned {squirts}; those on the floor lie at {PatchSpots}");
            Say($"Errors: {Engine.ExceptionCount}");
            return started && lying < 0.05f && dropped < 0.05f && SoapPatchBodies.All(p => p.transform.position.y < 0.05f) && again && stuck && slipped && squirts == 4 && soap == null && Vacuum.EatenObject == null && Engine.ExceptionCount == 0;
        }

        /// <summary>On level 3: the vase, sucked up and shot at a thief, passes its impulse on to the bench in its way
        /// (both ImpactObjects: the bench is held for the hit-stop time, then pushed) and breaks on the thief, which it
        /// knocks down, into shards that fade.</summary>
        public static bool VaseAndBench()
        {
            bool started = IntoPlayerLevel(3);
            Press("Sprint");
            var vase = Engine.Live<CustomEatable>().First(e => e.name == "Vase");
            var shards = vase.GetComponent<HurtOnCollision>().Gibs;
            var bench = Engine.Live<ImpactObject>().First(i => i.name == "Bench").GetComponent<Rigidbody>();
            DriveTo(vase.transform.position, 0.6f);
            Press("Suck");
            Run(0.5f);
            Press("Suck");
            DriveTo(new Vector3(4f, 0, 3.5f), 0.3f);
            var thief = WaitForThief(LevelLayout.Node(1, 0), 1f);
            TurnTo(thief.transform.position);
            Say($"{Time.time:0.0} s, the vase held out, the bench between the vacuum and a thief: {PlayerState()}");
            var benchAt = bench.transform.position;
            Press("Shoot");
            Run(1f);
            bool broke = vase == null && shards.activeSelf && shards.transform.parent == null
                && shards.GetComponentsInChildren<DelayedDisapear>().Length == 3 && thief.knockedDown;
            Say($"{Time.time:0.0} s, shot: bench pushed {Flat(bench.transform.position, benchAt):0.00} m; vase broken {vase == null}, {shards.transform.childCount} shards fading "
                + $"{shards.GetComponentsInChildren<DelayedDisapear>().Length}; thief {Of(thief)}; errors {Engine.ExceptionCount}");
            return started && broke && Flat(bench.transform.position, benchAt) > 0.1f && Engine.ExceptionCount == 0;
        }

        static string SoundsSince(int from) => string.Join(", ", AudioHost.Played.Skip(from).Select(p => p.clip).Distinct());
        static bool Shown(string hudPart) => Engine.GetField<Component>(InGameUI.Instance, hudPart).gameObject.activeSelf;
        static int HealthIcons => Engine.GetField<UnityEngine.UI.Image[]>(InGameUI.Instance, "_healthIcons").Count(i => i.enabled);
        static IEnumerable<Rigidbody> SoapPatchBodies => Engine.Live<Rigidbody>().Where(b => b.name.StartsWith("SoapPatch") && b.gameObject.activeInHierarchy);
        static int SoapPatches => SoapPatchBodies.Count();
        static string PatchSpots => string.Join(", ", SoapPatchBodies.Select(b => b.transform.position));

        /// <summary>On level 3: hack mode on and off; the pointer on the fireplace and ConfirmHack use it; with a pad the
        /// right stick turns the hack wheel (InGameUI drives FollowCamera.UpdateHackWheel) onto the explosive.</summary>
        public static bool HackMode()
        {
            bool started = IntoPlayerLevel(3);
            Press("Sprint");
            DriveTo(new Vector3(5, 0, 5), 0.3f);
            string Mode() => $"time scale {Time.timeScale}, overlay {Engine.GetField<bool>(Vacuum.HackingOverlayEffect, "_spiritActive")}, pointer shown {RewiredInput.PointerVisible}, highlighted in reach [{string.Join(", ", Engine.Live<Hackable>().Where(h => h.Active).Select(h => h.GetType().Name))}]";
            Press("Hack");
            Run(0.1f);
            bool entered = Time.timeScale == 0.2f && Engine.Live<Hackable>().Count(h => h.Active) == 4;
            Say("Hack: " + Mode());
            Press("Hack");
            Say("Hack again: " + Mode());
            var fire = Device<Fireplace>();
            int played = AudioHost.Played.Count;
            bool used = HackDevice(fire);
            Say($"Hack, pointer on the fireplace, ConfirmHack: used {used}, uses left {fire.HasUsesLeft}; sounds {SoundsSince(played)}; hack particles {Engine.Live<ParticleSystem>().Count(p => p.name.StartsWith("HackFX(") && p.gameObject.activeInHierarchy)}");

            RewiredInput.ConnectJoystick("Sony DualShock 4");
            Press("Hack");
            var explosive = Device<Explosive>();
            var toward = (Camera.main.WorldToScreenPoint(explosive.GetHackPos()) - Camera.main.WorldToScreenPoint(Vacuum.transform.position)).normalized;
            RewiredInput.SetAxis("Hack Horizontal", toward.x);
            RewiredInput.SetAxis("Hack Vertical", toward.y);
            Run(0.1f);
            var selected = Engine.GetField<Hackable>(FollowCamera.Instance, "_selectedHackable");
            Say($"Pad ({ControllerEmoteLookup.ActiveControllerType}), Hack, right stick ({toward.x:0.00}, {toward.y:0.00}): wheel {InGameUI.Instance.HackWheelAngle.eulerAngles.z:0}°, {Mode()}, selected {selected?.GetType().Name}");
            Press("ConfirmHack");
            Say($"ConfirmHack: traps activated {GameSystem.Instance.TrapsActivated}; errors {Engine.ExceptionCount}");
            return started && entered && used && !fire.HasUsesLeft && selected == explosive && !explosive.HasUsesLeft && Engine.ExceptionCount == 0;
        }
    }
}
