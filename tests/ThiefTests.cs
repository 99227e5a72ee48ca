// Thieves: camera pop-ups, patrol and loot, escape, sight, hearing, chase, knockdown, trap effects, death, footprints.
using System.Linq;
using Example;
using Stubs;
using Xunit;

namespace Game.Tests
{
    public class ThiefTests : GameTest
    {
        /// <summary>
        /// Each job name must be in ThiefKit.Jobs with its flag set to true, so a missing key and a
        /// false entry both fail with that name in the message. The exception count is then checked
        /// as well, so every test that calls this also fails on any recorded exception.
        /// </summary>
        static void Saw(params string[] jobs)
        {
            foreach (var job in jobs) Assert.True(ThiefKit.Jobs.TryGetValue(job, out bool ok) && ok, job + " not seen");
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void ARoundLuresKnocksDownEatsAndLeavesOneToLoot()
        {
            Assert.True(Play.ThiefRound());
            Saw("camera pops up", "takes the loot", "hears a sound", "knocked down", "eaten", "mud prints");
            // Assert.Single fails if no thief or more than one is left alive.
            var left = Assert.Single(NPCManager.liveNPCs);
            Assert.Empty(NPCManager.knockedOutNPCs);
            Assert.True(left.LootHeld);
            // The mud print has to be parented under GameSystem.Instance's transform, not merely
            // exist.
            Assert.Contains(Engine.Live<Dirt>(), d => d._type == Dirt.DirtType.mud && d.transform.parent == GameSystem.Instance.transform);
        }

        [Fact]
        public void AVacuumSeenSprintingIsChasedAndKicked()
        {
            Assert.True(Play.ThiefChase());
            Saw("sees the vacuum", "chases and kicks");
            // The kick must leave the player's health at exactly 2.
            Assert.Equal(2, Player.Instance.health);
        }

        [Fact]
        public void ThievesCarryTheLootOutAndTheRoundIsLostWhenAllIsGone()
        {
            Assert.True(Play.ThiefEscape());
            Saw("takes the loot", "escapes with the loot");
            // Losing all the loot must switch the UI to the GameOver menu.
            Assert.Equal(GameUI.MenuDisplay.GameOver, GameUI.Instance.CurrentMenuDisplay);
        }

        [Fact]
        public void BumpsTripHardHitsKnockDownAndTrapsStunSlowAndSlip()
        {
            Assert.True(Play.ThiefTraps());
            Saw("knocked down", "trap effects");
            // 20 each: the slip, the blow-away and the ram.
            Assert.Equal(40f, NPCManager.liveNPCs.Min(t => t.Health));
        }
    }
}
