// Stand-in for UnityEngine.AssetBundle, its load requests, TextAsset and ThreadPriority (Unity asset loading): a bundle is any file that exists (blank placeholders) and holds no assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class AssetBundle : Object
    {
        AssetBundle(string name) { this.name = name; }

        /// <summary>The bundle in the file at path, or null (with an error logged) when there is no such file.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (File.Exists(path))
                return new AssetBundle(Path.GetFileName(path));
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : new AssetBundle("memory bundle");

        /// <summary>Loads on a later frame: isDone is true from the next frame on.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(() => LoadFromFile(path));

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(() => LoadFromMemory(binary));

        /// <summary>A blank bundle holds no assets: every lookup finds nothing.</summary>
        public Object LoadAsset(string name) => null;

        public T LoadAsset<T>(string name) where T : Object => null;

        public Object[] LoadAllAssets() => new Object[0];

        /// <summary>Finds nothing; the request is done at once.</summary>
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest();

        public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest();

        /// <summary>Frees the bundle; it loaded nothing, so nothing else goes.</summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        static readonly List<(AssetBundleCreateRequest request, int frame)> _pending = new List<(AssetBundleCreateRequest, int)>();
        static bool _ticking;

        readonly Func<AssetBundle> _load;

        internal AssetBundleCreateRequest(Func<AssetBundle> load)
        {
            _load = load;
            _pending.Add((this, Time.frameCount));
            if (_ticking)
                return;
            _ticking = true;
            Stubs.Engine.FrameTick += _ => CompleteStarted();
            Stubs.Engine.OnReset(() => _pending.Clear());
        }

        /// <summary>The loaded bundle once isDone (null if the file was missing).</summary>
        public AssetBundle assetBundle { get; private set; }

        /// <summary>Requests made on an earlier frame finish now.</summary>
        static void CompleteStarted()
        {
            foreach (var (request, frame) in _pending.ToArray())
            {
                if (frame >= Time.frameCount)
                    continue;
                _pending.Remove((request, frame));
                request.assetBundle = request._load();
                request.Complete();
            }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() => Complete();
    }
}
