// The start program's sound assets: ZAudio and ZMusic objects with blank placeholder clips, as the asset files would hold.
using System.Collections.Generic;
using Selnevex;
using Stubs;

namespace Example
{
    public static class Sounds
    {
        /// <summary>
        /// Sound effects default to half-second, non-looping clips, while Music defaults to a
        /// sixty-second clip that always loops.
        /// </summary>
        public static ZAudio Sound(string name, float length = 0.5f, bool loop = false) => Make<ZAudio>(name, length, loop);

        public static ZMusic Music(string name, float length = 60f, ZSyncType sync = ZSyncType.None)
        {
            var music = Make<ZMusic>(name, length, true);
            music.syncType = sync;
            // This has to run after Make, because Make replaces AudioSettings with a new object
            // that only has Loop set.
            music.AudioSettings.SpatialBlend = 0;
            return music;
        }

        static T Make<T>(string name, float length, bool loop) where T : ZAudio
        {
            var audio = SceneKit.Asset<T>(name);
            // Each asset gets exactly one clip, which is named after the asset and has the given
            // length.
            audio.Items = new List<UnityEngine.AudioClip> { AudioHost.Clip(name, length) };
            audio.AudioSettings = new ZAudioSettings { Loop = loop };
            audio.EffectsSettings = new ZEffectSettings();
            return audio;
        }
    }
}
