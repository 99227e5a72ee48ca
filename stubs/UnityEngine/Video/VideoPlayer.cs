// Stand-in for UnityEngine.Video.VideoPlayer (Unity video): "plays" a placeholder file for Stubs.VideoHost.DefaultLength seconds of real time; nothing is shown.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        static bool _ticking;

        bool _playing;
        bool _preparing;

        public string url { get; set; }

        public bool isPrepared { get; private set; }
        public bool isPlaying => _playing;

        /// <summary>Playback position in seconds.</summary>
        public double time { get; private set; }

        /// <summary>Starts preparing; isPrepared becomes true on the next frame if the url's file exists.</summary>
        public void Prepare()
        {
            if (isPrepared || _preparing)
                return;
            if (!File.Exists(LocalPath))
            {
                Debug.LogError("VideoPlayer cannot play url: " + url);
                return;
            }
            _preparing = true;
            EnsureTicking();
        }

        /// <summary>Plays from the current time (preparing first if needed); it ends after Stubs.VideoHost.DefaultLength seconds.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
                return;
            Prepare();
            if (!isPrepared && !_preparing)
                return;
            _playing = true;
            Stubs.VideoHost.Played.Add(url);
        }

        public void Stop()
        {
            _playing = false;
            _preparing = false;
            isPrepared = false;
            time = 0;
        }

        string LocalPath => url == null ? "" : url.StartsWith("file://") ? url.Substring("file://".Length) : url;

        static void EnsureTicking()
        {
            if (_ticking)
                return;
            _ticking = true;
            Stubs.Engine.FrameTick += _ => Tick();
            Stubs.Engine.OnReset(() => Stubs.VideoHost.Played.Clear());
        }

        /// <summary>Video runs in real time: prepared players get ready, playing ones advance by the unscaled frame time.</summary>
        static void Tick()
        {
            foreach (var player in Stubs.Engine.Live<VideoPlayer>())
            {
                if (player._preparing)
                {
                    player._preparing = false;
                    player.isPrepared = true;
                    continue; // playback starts counting from the frame after preparation
                }
                if (!player._playing)
                    continue;
                if (!player.isActiveAndEnabled)
                {
                    player.Stop();
                    continue;
                }
                player.time += Time.unscaledDeltaTime;
                if (player.time >= Stubs.VideoHost.DefaultLength)
                {
                    player._playing = false;
                    player.time = 0;
                }
            }
        }
    }
}

namespace Stubs
{
    /// <summary>Host API (not Unity's) for the video stand-in.</summary>
    public static class VideoHost
    {
        /// <summary>How long every video plays, in seconds (a blank placeholder file has no real length).</summary>
        public static float DefaultLength = 3f;

        /// <summary>The url of every video started (cleared by Engine.Reset).</summary>
        public static readonly System.Collections.Generic.List<string> Played = new System.Collections.Generic.List<string>();
    }
}
