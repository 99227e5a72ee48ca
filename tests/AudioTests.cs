// Audio: pooled sounds and handles, music layers and stings, UI and impact sounds (jobs G1-G3).
using System.Linq;
using Example;
using Selnevex;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AudioTests : GameTest
    {
        static int Count(string pool) => Engine.GetField<ZPool>(ZPoolManager.Instance, pool).Count;

        [Fact]
        public void SoundsPlayInOrderFromThePoolAndGoBackWhenDone()
        {
            Assert.True(Play.AudioSounds());
            var steps = AudioHost.Played.Where(p => p.clip.StartsWith("Step")).Select(p => p.clip);
            Assert.Equal(new[] { "Step2", "Step3", "Step4", "Step1", "Step2" }, steps);
            Assert.Equal((24, 0, 24, 0), (Count("_sAvailable"), Count("_sActive"), Count("_hAvailable"), Count("_hActive")));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void MusicLayersFadeWithTheMenuTheLevelTheChaseAndTheCleaning()
        {
            Assert.True(Play.MusicLayers());
            Assert.Contains(AudioHost.Played, p => p.clip == "ChargeSting");
            Assert.Contains(AudioHost.Played, p => p.clip == "CleaningEnding");
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void MenuButtonsAndHardImpactsMakeTheirSounds()
        {
            Assert.True(Play.UIAndImpactSounds());
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void AFullPoolRefusesQuietlyAndAnEndedHandleIsHarmless()
        {
            Assert.True(Play.BootToMainMenu());
            var sound = Sounds.Sound("Knock", 0.2f);
            var handles = Enumerable.Range(0, 61).Select(_ => sound.Play(Vector3.zero)).ToList();
            Assert.Equal(60, handles.Count(h => h != null));
            Assert.Null(handles[60]);

            Engine.RunSeconds(0.5f);
            Assert.Equal((60, 0), (Count("_sAvailable"), Count("_sActive")));
            handles[0].Volume = 0.3f;
            handles[0].Stop();
            Assert.Equal(0.3f, handles[0].Volume);
            Assert.NotNull(sound.Play(Vector3.zero));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
