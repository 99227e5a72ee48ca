// The player and the traps: the vacuum driven with its Rewired actions in a level of the start program.
using System.Linq;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact enters a level through the player helpers, drives the vacuum with pressed actions
    /// or axes, then checks positions, thief states, counters and achievements.
    /// </summary>
    public class PlayerTests : GameTest
    {
        static Player Vacuum => Player.Instance;

        /// <summary>
        /// Enters the level, presses Sprint, takes the first looting thief and lets it kick the
        /// vacuum once. The kicked thief is returned, already fully alert, and the vacuum is left
        /// at 2 health.
        /// </summary>
        static Thief Kicked(int level)
        {
            Assert.True(Play.IntoPlayerLevel(level));
            Play.Press("Sprint");
            var thief = Play.FirstLooting();
            Assert.True(Play.GetKicked(thief));
            return thief;
        }

        [Fact]
        public void DriveTurnAndSprint()
        {
            Assert.True(Play.IntoPlayerLevel(2));
            Play.Press("MoveForwardButton", 1f);
            // After one second of MoveForwardButton, z must round to 2.8 at one decimal place.
            Assert.Equal(2.8f, Vacuum.transform.position.z, 1);
            Play.Press("RotateRightButton", 0.45f);
            // Turning right for 0.45 s must reach 90° yaw, which is about 200° a second.
            Assert.Equal(90f, Vacuum.transform.eulerAngles.y, 0);
            Play.Press("Sprint");
            // Facing +x after the turn, a vertical axis of -1 drives backwards, so x velocity is
            // negative: -2.5 while sprinting.
            RewiredInput.SetAxis("Move Vertical", -1f);
            Play.Run(0.2f);
            Assert.True(Vacuum.isSprinting);
            Assert.Equal(-2.5f, Vacuum._rigidbody.velocity.x, 1);
            // The sprint label must be hidden while sprinting.
            Assert.False(Engine.GetField<Component>(InGameUI.Instance, "_sprintLabel").gameObject.activeSelf);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void HonkSendsANearThiefToTheVacuum()
        {
            Assert.True(Play.IntoPlayerLevel(3));
            Play.DriveTo(new Vector3(5, 0, 5));
            // The thief is waited for within 4.9 units of the vacuum so that the honk reaches it.
            var thief = Play.WaitForThief(Vacuum.transform.position, 4.9f);
            Play.Press("Honk");
            // The honk must switch the thief to searching, with the vacuum's x as its search
            // point.
            Assert.Equal(Thief.State.searching, thief._state);
            Assert.Equal(Vacuum.transform.position.x, thief.SearchLocation.x, 1);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void TheEleventhSoundOfAFrameIsStillHeard()
        {
            Assert.True(Play.IntoPlayerLevel(3));
            Play.DriveTo(new Vector3(5, 0, 5));
            var thief = Play.WaitForThief(Vacuum.transform.position, 4.9f);
            // Ten sounds where nobody hears them take the frame's ten sound waves.
            for (int i = 0; i < 10; i++) GameSystem.Instance.CreateSound(new Vector3(0f, 0f, 40f), 1f);
            // This sound has radius 5, and the thief is within 4.9 units. The thief must still
            // react, so the frame's ten earlier sounds must not crowd this one out.
            GameSystem.Instance.CreateSound(Vacuum.transform.position, 5f);
            Assert.Equal(Thief.State.searching, thief._state);
            Assert.Equal(Vacuum.transform.position.x, thief.SearchLocation.x, 1);
        }

        [Fact]
        public void SuckCyclesEatHoldOutDropAndShootThrows()
        {
            Assert.True(Play.IntoPlayerLevel(2));
            var soap = Engine.Live<SoapBar>().First().gameObject;
            // The vacuum stops within 0.6 units of the soap, near enough for Suck to take it.
            Play.DriveTo(soap.transform.position, 0.6f);
            Play.Press("Suck");
            Play.Run(0.5f);
            // After half a second the soap is eaten and hidden. The next two Suck presses first
            // hold it out, visible, then drop it.
            Assert.Same(soap, Vacuum.EatenObject);
            Assert.False(soap.activeSelf);
            Play.Press("Suck");
            Assert.True(Vacuum.IsHoldingItemOut && soap.activeSelf);
            Play.Press("Suck");
            Assert.Null(Vacuum.EatenObject);
            // Dropped, it fell and left a slippery patch beside it, which may be sucked up first.
            Play.SuckUpSoap(soap.GetComponent<SoapBar>());
            // Suck takes the soap in again, and Shoot throws it, leaving the vacuum empty.
            Play.Press("Suck");
            Play.Press("Shoot");
            Assert.Null(Vacuum.EatenObject);
            // The thrown soap leaves at a speed of 20, checked to one decimal place.
            Assert.Equal(20f, soap.GetComponent<Rigidbody>().velocity.magnitude, 1);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void RamAtFullEnergyKnocksAThiefDownAndEmptiesTheEnergy()
        {
            Assert.True(Play.IntoPlayerLevel(3));
            Play.DriveTo(new Vector3(5, 0, 5));
            Play.FullEnergy();
            // A grounded thief within 4 units is chosen, so the ram can reach it while energy is
            // full.
            var thief = Play.WaitForThief(Vacuum.transform.position, 4f, grounded: true);
            Play.RamAt(thief);
            // The hit knocks the thief down, spends the whole meter and returns the vacuum to
            // Idle.
            Assert.True(thief.knockedDown);
            Assert.Equal(0f, Vacuum._energyPercentage);
            Assert.Equal(Player.MovementState.Idle, Vacuum.CurrentMoveState);

            // A ram that meets nothing ends at the house's outer wall, the vacuum inside.
            Assert.True(Play.RamTheWall());
            // A ram that hits nothing must stop between z -10.5 and -10.2, inside the outer wall.
            Assert.InRange(Vacuum.transform.position.z, -10.5f, -10.2f);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void EatingAThiefFillsTheMeterAndFullChargeStartsTheRoomboMusic()
        {
            // The round's last thief, felled by the ram that emptied the meter, is eaten.
            Assert.True(Play.PlayerRound());
            float energy = Vacuum._energyPercentage;
            // Eating gives 0.35; the gibs and blood drops the vacuum then drives over give more, up to full.
            Assert.InRange(energy, 0.35f, 1f);
            // The energy meter image must show exactly the stored energy as its fill.
            Assert.Equal(energy, Engine.GetField<UnityEngine.UI.Image>(InGameUI.Instance, "_energyMeter").fillAmount);
            // Roombo music runs only when the meter is full, so the flag must match energy >= 1.
            Assert.Equal(energy >= 1f, MusicManager.Instance.FullRoombo);
            Play.FullEnergy();
            Play.Run(0.1f);
            // A tenth of a second after the meter is filled, the music flag is on and the ram
            // label shows.
            Assert.True(MusicManager.Instance.FullRoombo);
            Assert.True(Engine.GetField<Component>(InGameUI.Instance, "_ramLabel").gameObject.activeSelf);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void HidingUnderTheSofaLosesAnAlertThief()
        {
            var thief = Kicked(2);
            // One kick leaves the thief fully alert. Hiding under the sofa must drop it from that
            // state.
            Assert.Equal(Thief.State.fullyAlert, thief._state);
            Assert.True(Play.Hide());
            Assert.NotEqual(Thief.State.fullyAlert, thief._state);
            // Driving out to (1.5, 0, 2.5) must end hiding.
            Play.DriveTo(new Vector3(1.5f, 0, 2.5f), 0.2f);
            Assert.False(Vacuum.isHiding);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void TheThirdKickKillsTheVacuumAndLosesTheRound()
        {
            Assert.True(Play.PlayerDeath());
            // The third kick destroys the vacuum's instance and opens GameOver. Time scale must be
            // back at 1, and both the death sting and the vacuum death clip play.
            Assert.Null(Player.Instance);
            Assert.Equal(GameUI.MenuDisplay.GameOver, GameUI.Instance.CurrentMenuDisplay);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains(AudioHost.Played, p => p.clip == "DeathSting");
            Assert.Contains(AudioHost.Played, p => p.clip == "VacuumDeath");
        }

        [Fact]
        public void DockedAtTheStationHealthComesBack()
        {
            Kicked(2);
            // One kick takes health from 3 to 2. Docking must restore it to 3, and all three
            // health icons must show again.
            Assert.Equal(2, Vacuum.health);
            Play.Dock();
            Assert.Equal(3, Vacuum.health);
            Assert.Equal(3, Engine.GetField<UnityEngine.UI.Image[]>(InGameUI.Instance, "_healthIcons").Count(i => i.enabled));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void HackModeThePointerAndTheHackWheelTriggerDevices()
        {
            Assert.True(Play.HackMode());
            // Two hacks count two activations and use up the fireplace and the explosive.
            Assert.Equal(2, GameSystem.Instance.TrapsActivated);
            Assert.False(Play.Device<Fireplace>().HasUsesLeft);
            Assert.False(Play.Device<Explosive>().HasUsesLeft);
            Assert.Contains(AudioHost.Played, p => p.clip == "HackFireplace");
        }

        [Fact]
        public void KitchenDevicesFreezeSteamSwingAndLaunchAtAThief()
        {
            Assert.True(Play.KitchenTraps());
            // Five kitchen activations count, since the door's second use counts too. At least
            // four must succeed.
            Assert.Equal(5, GameSystem.Instance.TrapsActivated);   // the door's second use closes and reopens it
            Assert.False(Play.Device<Door>().HasUsesLeft);
            Assert.True(GameSystem.Instance.TrapsSuccessful >= 4);
            // The kitchen window is no longer a live hackable window.
            Assert.DoesNotContain(Engine.Live<HackableWindow>(), w => w.transform.parent.name == "Window_Kitchen");
            Assert.Contains("Ice", SteamHost.Unlocked);
            Assert.Contains("Coffee", SteamHost.Unlocked);
        }

        [Fact]
        public void LoungeDevicesDropTheFanFlareAndDistract()
        {
            Assert.True(Play.Traps(3,
                new Play.TrapCase(new Vector3(5, 0, 5), Play.Device<CeilingFan>, () => LevelLayout.Node(1, 0), 1f),
                new Play.TrapCase(new Vector3(5, 0, 5), Play.Device<Fireplace>, () => LevelLayout.Node(1, 1), 1f, 2f),
                new Play.TrapCase(new Vector3(5, 0, 5), Play.Device<Distraction>, () => Play.Device<Distraction>().transform.position, 4f, 0.5f)));
            Assert.Contains("Fan", SteamHost.Unlocked);
            Assert.Contains("Fireplace", SteamHost.Unlocked);
            // After the three lounge devices, at least one thief must be stunned or searching for
            // the distraction.
            Assert.Contains(NPCManager.liveNPCs, t => t.stunned || t.SearchingForDistraction);
        }

        [Fact]
        public void BathroomDevicesFloodAndShowerAThief()
        {
            Assert.True(Play.BathroomTraps());
            // The flood and the shower count two activations, and a thief on the bathroom route
            // must end up knocked down.
            Assert.Equal(2, GameSystem.Instance.TrapsActivated);
            Assert.Contains("Shower", SteamHost.Unlocked);
            Assert.Contains(NPCManager.liveNPCs, t => t.route.RoomKey == "bathroom" && t.knockedDown);
        }

        [Fact]
        public void SprinklerAirConditionerAndExplosiveCatchThieves()
        {
            Assert.True(Play.MoreTraps());
            Assert.Equal(3, GameSystem.Instance.TrapsActivated);
            // One blast hurts the lounge's thief once (20 of its 100), and counts one successful trap of the three.
            Assert.Equal(80f, NPCManager.liveNPCs.Single(t => t.route.RoomKey == "lounge").Health);
            Assert.Equal(3, GameSystem.Instance.TrapsSuccessful);
            Assert.Contains("Ice", SteamHost.Unlocked);
        }

        [Fact]
        public void AThrownVasePushesTheBenchInItsWayAndBreaksOnAThief()
        {
            Assert.True(Play.VaseAndBench());
            // The vase broke on the thief, so no live eatable is named Vase.
            Assert.Empty(Engine.Live<CustomEatable>().Where(e => e.name == "Vase"));
            // The bench is pushed by the thrown vase and must no longer be kinematic once the
            // pause after the hit ends.
            Assert.False(Engine.Live<ImpactObject>().First(i => i.name == "Bench").GetComponent<Rigidbody>().isKinematic);   // the hit-stop is over
        }

        [Fact]
        public void AThrownKnifeSticksAndTheSoapBarLeavesFourPatches()
        {
            Assert.True(Play.KnifeAndSoap());
            // The bedroom's thief slipped through a patch's trigger, which gave the Soap achievement.
            Assert.Contains("Soap", SteamHost.Unlocked);
            // Every active soap patch must rest within 0.02 of floor height.
            Assert.All(Engine.Live<Rigidbody>().Where(b => b.name.StartsWith("SoapPatch(") && b.gameObject.activeInHierarchy),
                patch => Assert.InRange(patch.transform.position.y, -0.02f, 0.02f));
        }

        [Fact]
        public void TheHackWheelPicksTheDeviceItPointsAt()
        {
            Assert.True(Play.IntoPlayerLevel(3));
            // The distraction stands between the vacuum and the explosive: the wheel pointed between them picks the nearer.
            var distraction = Play.Device<Distraction>().transform.position;
            var explosive = Play.Device<Explosive>().transform.position;
            // The vacuum goes one unit beyond the distraction, on the side away from the
            // explosive, so the three lie on one line. For example, with the distraction at the
            // origin and the explosive at (3, 0, 4), the vacuum stops at (-0.6, 0, -0.8).
            Play.DriveTo(distraction + new Vector3(distraction.x - explosive.x, 0f, distraction.z - explosive.z).normalized, 0.1f);
            // A connected pad makes the hack wheel follow the Hack axes instead of the pointer.
            RewiredInput.ConnectJoystick("Sony DualShock 4");
            Play.Press("Hack");
            Vector3 Toward(Hackable device) => (Camera.main.WorldToScreenPoint(device.GetHackPos()) - Camera.main.WorldToScreenPoint(Vacuum.transform.position)).normalized;
            // The wheel aims at the sum of the two normalised screen directions, halfway between
            // the devices. The nearer device, the distraction, must win.
            var between = (Toward(Play.Device<Distraction>()) + Toward(Play.Device<Explosive>())).normalized;
            RewiredInput.SetAxis("Hack Horizontal", between.x);
            RewiredInput.SetAxis("Hack Vertical", between.y);
            Play.Run(0.1f);
            Assert.Same(Play.Device<Distraction>(), Engine.GetField<Hackable>(FollowCamera.Instance, "_selectedHackable"));
        }

        [Fact]
        public void ATiltedShowerDoorAnExplosiveWithoutAVisualAndATurnedBenchWork()
        {
            Assert.True(Play.IntoPlayerLevel(2));
            var door = Engine.GetField<GameObject>(Play.Device<Shower>(), "_leftDoor").transform;
            // The shower door is tilted 10° on z before the hack, to check that the swing keeps
            // the tilt.
            door.localEulerAngles = new Vector3(0f, 0f, 10f);
            Play.DriveTo(new Vector3(5f, 0, -5f));
            Assert.True(Play.HackDevice(Play.Device<Shower>()));
            Play.Run(1f);
            // After the swing, yaw rounds to 315 and the 10° z tilt is kept, so only the yaw
            // changes.
            Assert.Equal((315, 10), (Mathf.RoundToInt(door.localEulerAngles.y), Mathf.RoundToInt(door.localEulerAngles.z)));

            Play.DriveTo(new Vector3(4f, 0, 3f));
            var explosive = Play.Device<Explosive>();
            // With no explode visual, the explosive must still spend its use and swap to its
            // replacement mesh.
            explosive.ExplodeVisual = null;
            Assert.True(Play.HackDevice(explosive));
            Assert.False(explosive.HasUsesLeft);
            Assert.Same(explosive.ExplodedReplacementMesh, explosive.Filter.mesh);

            // A bench turned a quarter round is pushed the way the hit goes, not along its own axes.
            var bench = Engine.Live<ImpactObject>().First(i => i.name == "Bench");
            // The bench is turned 90° about y and hit along world forward with force 3.
            bench.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var at = bench.transform.position;
            bench.ReceiveCollision(Vector3.forward, 3f);
            Play.Run(1f);
            // The bench must move along world z more than twice as far as it drifts on x.
            Assert.True(bench.transform.position.z - at.z > 2f * Mathf.Abs(bench.transform.position.x - at.x));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void WindowAndShowerHurtPartsHurtAThief()
        {
            Assert.True(Play.IntoPlayerLevel(2));
            var thief = Play.FirstLooting();
            // A 2 × 2 × 2 trigger box at the thief carries a window-sourced Stun. Within half a
            // second it must stun the thief.
            var zone = SceneKit.Obj("WindowZone", null, thief.transform.position);
            LevelKit.Box(zone, Vector3.one * 2f, trigger: true);
            LevelKit.Hurt<HurtOnTrigger>(zone, "Stun", HurtOnCollision.HurtSource.Window);
            Play.Run(0.5f);
            Assert.True(thief.stunned);
            var part = SceneKit.Obj("ShowerPart", null, thief.transform.position);
            // A second trigger box at the thief uses HurtOnCollision with a shower KnockDown, and
            // must knock the thief down.
            LevelKit.Box(part, Vector3.one * 2f, trigger: true);
            LevelKit.Hurt<HurtOnCollision>(part, "KnockDown", HurtOnCollision.HurtSource.Shower);
            Play.Run(0.5f);
            Assert.True(thief.knockedDown);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
