// Stand-in for the Moments GIF recorder: keeps the last seconds of (blank) camera frames and saves them as a real GIF.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace Moments
{
    /// <summary>
    /// While recording (and enabled) it takes a frame every 1/fps seconds of unscaled time and keeps the last
    /// bufferSize × fps of them. Nothing is drawn, so each frame is a blank width × height picture. Save() encodes
    /// them on a worker thread; the callbacks are raised on the main thread, from the frame loop.
    /// </summary>
    public sealed class Recorder : MonoBehaviour
    {
        enum RecorderState { Recording, Paused, PreProcessing }

        public Action OnPreProcessingDone;
        public Action<int, float> OnFileSaveProgress;   // worker id, progress 0..1
        public Action<int, string> OnFileSaved;         // worker id, path of the written file

        int width = 320, height = 200, fps = 15, repeat = 0, maxFrames = 45;
        string saveFolder;
        RecorderState state;
        Queue<float> frames;            // capture times (unscaled) of the kept frames
        float sinceLastFrame;
        ConcurrentQueue<Action> mainThreadCalls;
        static int lastWorkerId;
        internal static readonly List<Thread> Workers = new List<Thread>();
        static bool hooked;

        /// <summary>Folder the GIF files go to (default: Application.persistentDataPath).</summary>
        public string SaveFolder
        {
            get => string.IsNullOrEmpty(saveFolder) ? Application.persistentDataPath : saveFolder;
            set => saveFolder = value;
        }

        internal override void OnStubAwake()
        {
            base.OnStubAwake();
            frames = new Queue<float>();
            mainThreadCalls = new ConcurrentQueue<Action>();
            state = RecorderState.Paused;
            sinceLastFrame = 0f;
            if (!hooked)
            {
                hooked = true;
                Stubs.Engine.FrameTick += _ => { foreach (var recorder in Stubs.Engine.Live<Recorder>()) recorder.Tick(); };
            }
        }

        /// <summary>Changes the settings; drops the kept frames and pauses recording. Ignored while saving.</summary>
        public void Setup(bool autoAspect, int width, int height, int fps, float bufferSize, int repeat, int quality)
        {
            if (state == RecorderState.PreProcessing)
            {
                Debug.LogWarning("Recorder settings cannot change while a GIF is being prepared.");
                return;
            }
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, autoAspect ? Mathf.RoundToInt(width / AspectRatio()) : height);
            this.fps = Math.Max(1, fps);
            this.repeat = repeat;
            maxFrames = Math.Max(0, Mathf.RoundToInt(bufferSize * this.fps));
            // quality (colour sampling of the encoder) has no use for blank frames
            frames.Clear();
            sinceLastFrame = 0f;
            state = RecorderState.Paused;
        }

        public void Record()
        {
            if (state == RecorderState.PreProcessing) return;
            state = RecorderState.Recording;
        }

        /// <summary>Stops recording and writes the kept frames to a GIF file in SaveFolder.</summary>
        public void Save()
        {
            if (state == RecorderState.PreProcessing)
            {
                Debug.LogWarning("The recorder is already saving a GIF.");
                return;
            }
            if (frames.Count == 0)
            {
                Debug.LogWarning("There are no recorded frames to save.");
                return;
            }
            state = RecorderState.PreProcessing;
            int id = ++lastWorkerId, count = frames.Count, w = width, h = height, f = fps, loop = repeat;
            frames.Clear();
            string folder = SaveFolder;
            // As in Moments, the encoding worker starts once the main thread has prepared the frames.
            mainThreadCalls.Enqueue(() =>
            {
                state = RecorderState.Paused;
                OnPreProcessingDone?.Invoke();
                var worker = new Thread(() => Encode(id, count, w, h, f, loop, folder)) { IsBackground = true, Name = "GIF encoder " + id };
                lock (Workers) Workers.Add(worker);
                worker.Start();
            });
        }

        void Encode(int id, int count, int w, int h, int framesPerSecond, int loop, string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, $"Capture-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{id}.gif");
                int delay = Math.Max(1, 100 / framesPerSecond);
                using (var gif = new Image<Rgba32>(w, h, new Rgba32(0, 0, 0, 255)))
                {
                    var meta = gif.Metadata.GetGifMetadata();
                    meta.RepeatCount = (ushort)(loop < 0 ? 1 : loop);   // 0 = forever, 1 = play once
                    gif.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = delay;
                    Progress(id, 0f);
                    for (int i = 1; i < count; i++)
                    {
                        using (var blank = new Image<Rgba32>(w, h, new Rgba32(0, 0, 0, 255)))
                        {
                            var frame = gif.Frames.AddFrame(blank.Frames.RootFrame);
                            frame.Metadata.GetGifMetadata().FrameDelay = delay;
                        }
                        Progress(id, (float)i / count);   // as Moments: frame index over count, below 1
                    }
                    gif.SaveAsGif(path);
                }
                mainThreadCalls.Enqueue(() => OnFileSaved?.Invoke(id, path));
            }
            catch (Exception e)
            {
                mainThreadCalls.Enqueue(() => Debug.LogError("GIF could not be saved: " + e.Message));
            }
        }

        void Progress(int id, float percent) => mainThreadCalls.Enqueue(() => OnFileSaveProgress?.Invoke(id, percent));

        void Tick()
        {
            // Only the calls queued before this frame's turn; the rest wait for the next frame.
            for (int n = mainThreadCalls.Count; n > 0 && mainThreadCalls.TryDequeue(out var call); n--)
            {
                try { call(); }
                catch (Exception e) { Stubs.Engine.ReportException(e, "Recorder callback"); }
            }
            if (state != RecorderState.Recording || !isActiveAndEnabled || maxFrames == 0) return;
            sinceLastFrame += Time.unscaledDeltaTime;
            float interval = 1f / fps;
            while (sinceLastFrame >= interval)
            {
                sinceLastFrame -= interval;
                frames.Enqueue(Time.unscaledTime);
                while (frames.Count > maxFrames) frames.Dequeue();
            }
        }

        float AspectRatio()
        {
            var cam = GetComponent<Camera>();
            return cam != null && cam.aspect > 0f ? cam.aspect : 16f / 9f;
        }
    }
}

namespace Stubs
{
    /// <summary>Host side of the GIF recorder stand-in.</summary>
    public static class MomentsHost
    {
        /// <summary>Blocks (wall-clock time) until every GIF encoder started so far (a frame after Save) has written its
        /// file; the recorder's callbacks then reach the game on the next frame. False if the timeout passed first.</summary>
        public static bool WaitForSaves(int millisecondsTimeout = 60000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            while (true)
            {
                Thread worker;
                lock (Moments.Recorder.Workers)
                {
                    Moments.Recorder.Workers.RemoveAll(t => !t.IsAlive);
                    if (Moments.Recorder.Workers.Count == 0) return true;
                    worker = Moments.Recorder.Workers[0];
                }
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !worker.Join(left)) return false;
            }
        }
    }
}
