// Pooling, the cameras and the looks: the values the game set while the start program's play-throughs ran.
using System.Linq;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VisualTests : GameTest
    {
        [Fact]
        public void PooledObjectsAreReturnedHandedOutAgainAndPutBackOnLeaving()
        {
            Assert.True(Play.PoolReuse());
            // No children under the active parent means every object handed out during the
            // play-through was returned.
            Assert.Equal(0, PoolController.ActiveBitsParent.childCount);
            // Cast<Transform> walks the direct children of the parking transform. Only children
            // named BreakInFX or HackFX are checked, and Assert.All passes if none match.
            Assert.All(Play.PoolParking.Cast<Transform>().Where(t => t.name.StartsWith("BreakInFX") || t.name.StartsWith("HackFX")), t => Assert.False(t.gameObject.activeSelf));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void APoolControllerPlacedInASceneParentsWhatItHandsOut()
        {
            Assert.True(Play.BootToMainMenu());
            // A new process of the game, with a controller in its first scene.
            Engine.SetField(typeof(PoolController), "_instance", null);
            Engine.SetField(typeof(PoolController), "_activeBits", null);
            new GameObject("PoolController").AddComponent<PoolController>();
            var bit = PoolController.GetFromPool(LevelPrefabs.Prefab("Bit", holder => SceneKit.Obj("Bit", holder)));
            // Checking for null first gives a clearer failure than Assert.Same would give on a
            // missing parent.
            Assert.NotNull(bit.parent);
            Assert.Same(PoolController.ActiveBitsParent, bit.parent);
            // Resetting must deactivate the handed-out bit, not destroy it.
            PoolController.ResetPoolables();
            Assert.False(bit.gameObject.activeSelf);
        }

        [Fact]
        public void TheCameraFollowsShakesClosesInOnHidingZoomsOnDeathAndFadesToTheCleaningLook()
        {
            Assert.True(Play.CameraFollow());
            Assert.Equal(3.5f, FollowCamera.Instance.zoom);
            // The time scale must be back at exactly 1 after the follow play-through.
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Play.CameraCleaningLook());
            // The precision argument rounds both sides to 4 decimal places, so the master and
            // cleaning weights must sum to 1 within that tolerance.
            Assert.Equal(1f, FollowCamera.Instance.MasterVol.weight + FollowCamera.Instance.CleaningVol.weight, 4);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void TheVacuumCamLowersUnderFurnitureAndWidensWithAWallBehind()
        {
            Assert.True(Play.VacuumCam());
            // The field of view must round to 75 at one decimal place.
            Assert.Equal(75f, Player.Instance.FPSCamera.fieldOfView, 1);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void TheEyesFollowThePlayersStateAndTheBandanaAimLineAndOverlayShowPowerRamAndHack()
        {
            Assert.True(Play.RobotLooks());
            var eyes = Engine.Live<RoombaEyes>().First();
            // Color.Equals compares each component exactly, so the eye light must be pure red.
            Assert.True(Color.red.Equals(eyes.eyeLight.color));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void ThievesGetBodiesMetersSightTexturesAndPathLines()
        {
            Assert.True(Play.ThiefLooks());
            // The pony tail's own active flag must match isFemale for every live thief, in both
            // directions.
            Assert.All(NPCManager.liveNPCs, t => Assert.Equal(t.isFemale, t.GetComponentInChildren<ThiefGenerator>().PonyTail.activeSelf));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void TheHouseGetsItsColoursPaletteRoomHuesPictureOffsetsAndABobbingLamp()
        {
            Assert.True(Play.HouseLooks());
            Assert.Equal(0.8f, Play.Device<Shower>().hueShift);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void MenuCaptionsLightUpUnderThePointerAndControlLabelsShowTheirKeys()
        {
            Assert.True(Play.MenuLooks());
            // This relies on the order Engine.Live returns the labels in: the second one must read
            // "Sprint".
            Assert.Equal("Sprint", Engine.Live<ControlLabel>()[1].ControlTextLabel.text);
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
