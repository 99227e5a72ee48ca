// Audio: pooled sounds and handles, music layers and stings, UI and impact sounds.
using System.Linq;
using Example;
using Selnevex;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Counts are read through private fields of ZPoolManager.Instance, so they follow the field
    /// names passed to Count.
    /// </summary>
    public class AudioTests : GameTest
    {
        static int Count(string pool) => Engine.GetField<ZPool>(ZPoolManager.Instance, pool).Count;

        [Fact]
        public void SoundsPlayInOrderFromThePoolAndGoBackWhenDone()
        {
            Assert.True(Play.AudioSounds());
            var steps = AudioHost.Played.Where(p => p.clip.StartsWith("Step")).Select(p => p.clip);
            // Five plays of the step sound go through its four clips in order and then start again
            // at Step1.
            Assert.Equal(new[] { "Step1", "Step2", "Step3", "Step4", "Step1" }, steps);
            // Once every sound has ended, both pools hold all 24 sources as available and none as
            // active.
            Assert.Equal((24, 0, 24, 0), (Count("_sAvailable"), Count("_sActive"), Count("_hAvailable"), Count("_hActive")));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void ASoundPausedByHandAfterATimeScalePauseStaysPaused()
        {
            Assert.True(Play.BootToMainMenu());
            var source = Engine.GetField<ZSource>(Sounds.Sound("Hum", 1f, loop: true).Play(Vector3.zero), "_source");
            Time.timeScale = 0f;
            Engine.Step();
            Time.timeScale = 1f;
            Engine.Step();
            // This pause comes after a time-scale pause was set and lifted. The frame that follows
            // must not resume the source.
            source.Pause(out _);
            Engine.Step();
            Assert.True(source.IsPaused);
            Assert.False(source.IsPlaying);
        }

        [Fact]
        public void PausedSoundsResumedIn2DOrDelayedEndAndGoBackToThePool()
        {
            Assert.True(Play.BootToMainMenu());
            var sting = Sounds.Music("Sting", 0.2f);
            sting.AudioSettings.Loop = false;
            var music = sting.Play();
            var handles = new[] { Sounds.Sound("Beep", 0.2f).Play2D(), Sounds.Sound("Knock", 0.2f).Play(Vector3.zero), Sounds.Sound("Tap", 0.2f).Play(Vector3.zero), music };
            var sources = handles.Select(h => Engine.GetField<ZSource>(h, "_source")).ToList();
            // All four are paused, then each is resumed a different way: at once in 2D, after a
            // 0.1 s delay, delayed in 2D, and the music through Play.
            foreach (var source in sources) source.Pause(out _);
            sources[0].UnPause2D(0f);
            sources[1].UnPauseDelayed(0f, 0.1f);
            sources[2].UnPauseDelayed2D(0f, 0.1f);
            music.Play();
            Engine.RunSeconds(0.5f);
            Assert.All(sources, source => Assert.False(source.IsPaused));
            // Half a second outlasts the 0.1 s delays, and the sound pool is full again with
            // nothing active.
            Assert.Equal((24, 0, 6), (Count("_sAvailable"), Count("_sActive"), Count("_mActive")));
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
            // Play.UIAndImpactSounds returns whether its own checks passed; the only extra check
            // here is that nothing threw.
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void AFullPoolRefusesQuietlyAndAnEndedHandleIsHarmless()
        {
            Assert.True(Play.BootToMainMenu());
            var sound = Sounds.Sound("Knock", 0.2f);
            var handles = Enumerable.Range(0, 61).Select(_ => sound.Play(Vector3.zero)).ToList();
            // Sixty sounds are served at once; the sixty-first play returns null instead of
            // throwing.
            Assert.Equal(60, handles.Count(h => h != null));
            Assert.Null(handles[60]);

            Engine.RunSeconds(0.5f);
            // Half a second later every sound has ended, and all 60 sources are back as available.
            Assert.Equal((60, 0), (Count("_sAvailable"), Count("_sActive")));
            handles[0].Volume = 0.3f;
            handles[0].Stop();
            // Setting the volume and calling Stop on a handle whose sound has ended throws
            // nothing, and the handle keeps the volume it was given.
            Assert.Equal(0.3f, handles[0].Volume);
            Assert.NotNull(sound.Play(Vector3.zero));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void AnItemSetInAUniqueListTakesTheOldOnesPlace()
        {
            var (old, item) = (new ZPoolable(), new ZPoolable());
            var list = new ZUniqueList<ZPoolable>();
            list.Add(old);
            // Setting by index replaces old with item. Item then can't be added again while old
            // can, which gives a count of 2.
            list[0] = item;
            Assert.True(list.Contains(item));
            Assert.False(list.Add(item));
            Assert.True(list.Add(old));
            Assert.Equal(2, list.Count);
        }
    }
}
