// Thieves: camera pop-ups, patrol and loot, escape, sight, hearing, chase, knockdown, trap effects, death, footprints (B3, C1-C9).
using System.Linq;
using Example;
using Stubs;
using Xunit;

namespace Game.Tests
{
    public class ThiefTests : GameTest
    {
        static void Saw(params string[] jobs)
        {
            foreach (var job in jobs) Assert.True(ThiefKit.Jobs.TryGetValue(job, out bool ok) && ok, job + " not seen");
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void ARoundLuresKnocksDownEatsAndLeavesOneToLoot()
        {
            Assert.True(Play.ThiefRound());
            Saw("B3", "C1", "C4", "C6", "C8", "C9");
            var left = Assert.Single(NPCManager.liveNPCs);
            Assert.Empty(NPCManager.knockedOutNPCs);
            Assert.True(left.LootHeld);
            Assert.Contains(Engine.Live<Dirt>(), d => d._type == Dirt.DirtType.mud && d.transform.parent == GameSystem.Instance.transform);
        }

        [Fact]
        public void AVacuumSeenSprintingIsChasedAndKicked()
        {
            Assert.True(Play.ThiefChase());
            Saw("C3", "C5");
            Assert.Equal(2, Player.Instance.health);
        }

        [Fact]
        public void ThievesCarryTheLootOutAndTheRoundIsLostWhenAllIsGone()
        {
            Assert.True(Play.ThiefEscape());
            Saw("C1", "C2");
            Assert.Equal(GameUI.MenuDisplay.GameOver, GameUI.Instance.CurrentMenuDisplay);
        }

        [Fact]
        public void BumpsTripHardHitsKnockDownAndTrapsStunSlowAndSlip()
        {
            Assert.True(Play.ThiefTraps());
            Saw("C6", "C7");
            // 20 each: the slip, the blow-away and the ram.
            Assert.Equal(40f, NPCManager.liveNPCs.Min(t => t.Health));
        }
    }
}
