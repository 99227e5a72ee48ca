/*
 * Loads five asset bundles from the Windows folder under streaming assets when the single
 * persistent instance wakes, unless the serialized disable flag is set. Awake starts each bundle's
 * asynchronous load. Start runs a coroutine that polls the bundles until every one reports done,
 * then sets Initialised. Static accessors such as LoadAudioClipFromBundle then read assets from
 * the static bundle fields. Nested helpers parse an XML scene-to-bundle list and work out which
 * bundles a scene needs loaded or released.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

/**
  BundleManager

  This class managed our dynamic loading of bundles, so that we don't
  need to load everything into memory on start.
 */
public class BundleManager : MonoBehaviour
{
    protected static string BundlePath;

    public static BundleManager Instance { get; private set; }
    public static bool Initialised { get; private set; }

    [SerializeField]
    [Header("Changing this setting could cause builds to freeze, it should ONLY be changed via the build automation,")]
    bool _assetBundlesDisabled;
    /// <summary>
    /// False while no instance has woken, so static callers before Awake behave as if bundles are
    /// enabled.
    /// </summary>
    public static bool AssetBundlesDisabled
    {
        get
        {
            return Instance != null && Instance._assetBundlesDisabled;
        }
    }

    private void Awake()
    {
        // Keeps only the first instance; a later one removes just this component, not its game
        // object, and skips all setup.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // AssetBundlesDisabled reads Instance, so this log and the check below see the serialized
        // flag only because Instance was assigned above.
        Debug.Log("BundleManager: Initialising BundleManager. Bundle manager is " + (AssetBundlesDisabled ? "disabled" : "enabled"));

        if (AssetBundlesDisabled)
            return;

        // Set before any Bundle is built, since every Bundle and ByteBundle path is combined from
        // it.
        BundlePath = Application.streamingAssetsPath + "/Windows/";
        // Each bundle is created with async true, so these calls only start LoadFromFileAsync
        // requests, which the InitialiseBundles coroutine then waits for.
        _prefabBundle = new Bundle("prefabbundle", true);
        _sceneBundle = new Bundle("scenebundle", true);
        _shaderBundle = new Bundle("shaderbundle", true);
        _audioBundle = new Bundle("audiobundle", true);
        _otherBundle = new Bundle("otherbundle", true);
    }

    private void Start()
    {
        // Cleared here and set again only when InitialiseBundles ends, so callers can poll it to
        // learn when bundle assets are usable.
        Initialised = false;
        StartCoroutine(InitialiseBundles());
    }

    IEnumerator InitialiseBundles()
    {
        if (AssetBundlesDisabled)
        {
            Initialised = true;
            yield break;
        }
        // Raised for the duration of the bundle loads and set back to Low once all five have
        // finished.
        Application.backgroundLoadingPriority = ThreadPriority.High;

        // Polls once per second; IsDoneLoadingAsync also stores each finished AssetBundle, so a
        // bundle's assets become readable only once a call has seen its request complete.
        while (!_prefabBundle.IsDoneLoadingAsync() || !_sceneBundle.IsDoneLoadingAsync() || !_shaderBundle.IsDoneLoadingAsync() || !_audioBundle.IsDoneLoadingAsync() || !_otherBundle.IsDoneLoadingAsync())
        {
            yield return new WaitForSeconds(1);
        }

        Debug.Log("BundleManager: Core, scene and shader bundles loaded");

        Debug.Log("BundleManager: Loading the bundle dependency lists");

        Application.backgroundLoadingPriority = ThreadPriority.Low;

        Debug.Log("BundleManager: Initialisation done!");

        Initialised = true;
    }

    void LoadBundleDependencyList()
    {
        // Expects each child of the root to hold a Scenes element with a scene child, and an
        // Assets element whose children name bundles; a missing element makes Element return null
        // and the Value access throw.
        XElement root = XElement.Parse(_rawDependencyList.text);

        foreach (XElement element in root.Elements())
        {
            SceneBundleDependencies dependencies = new SceneBundleDependencies();
            dependencies.SceneName = element.Element("Scenes").Element("scene").Value;

            foreach (XElement bundle in element.Element("Assets").Elements())
            {
                dependencies.DependencyList.Add(bundle.Value);
            }
            _dependencyList.Add(dependencies);
        }
    }

    /// <summary>
    /// Works out, for one scene, which bundle names must be loaded and which in-memory bundles can
    /// be released. If several entries share the scene name the last one wins, since the search
    /// does not stop at a match. Example: with A, B and sharedbundle0 in memory and a scene needing
    /// B and C, A is released and C is loaded.
    /// </summary>
    class AssetBundleMemoryOperation
    {
        public List<string> BundlesToLoad = new List<string>();
        public List<Bundle> BundlesToRelease = new List<Bundle>();

        public AssetBundleMemoryOperation(string sceneToLoad, List<SceneBundleDependencies> dependencyList, List<Bundle> bundlesInMemory)
        {
            SceneBundleDependencies dependenciesForScene = null;
            foreach (var depList in dependencyList)
            {
                if (depList.SceneName == sceneToLoad)
                    dependenciesForScene = depList;
            }
            if (dependenciesForScene != null)
            {
                string bundleString = "";
                foreach (var dep in dependenciesForScene.DependencyList)
                    bundleString += dep + ", ";

                Debug.Log("BundleManager: About to load the following asset bundles for scene " + sceneToLoad + ": " + bundleString);

                //release bundles that aren't being used.
                foreach (var bundle in bundlesInMemory)
                {
                    bool release = true;
                    foreach (var dep in dependenciesForScene.DependencyList)
                    {
                        if (bundle.BundleName == dep)
                            release = false;
                    }
                    // sharedbundle0 is kept whenever the scene has an entry, even if that entry
                    // does not list it.
                    if (release && bundle.BundleName != "sharedbundle0")
                        BundlesToRelease.Add(bundle);
                }

                //load bundles that aren't in the memory list
                foreach(var dependancy in dependenciesForScene.DependencyList)
                {
                    bool isLoaded = false;
                    foreach(var bundle in bundlesInMemory)
                    {
                        if (bundle.BundleName == dependancy)
                            isLoaded = true;
                    }
                    if(!isLoaded)
                        BundlesToLoad.Add(dependancy);
                }
            }
            else
            {
                Debug.Log("BundleManager: There are no dependencies required for scene " + sceneToLoad);

                // With no entry for the scene, every in-memory bundle is released, sharedbundle0
                // included.
                foreach (var bundle in bundlesInMemory)
                    BundlesToRelease.Add(bundle);
            }
        }
    }

    class SceneBundleDependencies
    {
        public string SceneName;
        public List<string> DependencyList = new List<string>();
    }

    /// <summary>
    /// Reads a bundle file's raw bytes synchronously through PlatformUtils.LoadFileData; DataBytes
    /// stays null if the file does not exist, since no failure callback is passed.
    /// </summary>
    class ByteBundle
    {
        public byte[] DataBytes = null;

        public string BundleName = "";
        public ByteBundle(string bundleName)
        {
            BundleName = bundleName;

            // The Replace turns any "/rom:/" in the combined path into "rom:/", dropping the slash
            // in front of it.
            PlatformUtils.LoadFileData((BundlePath + BundleName).Replace("/rom:/", "rom:/"), (bytes) =>
            {
                DataBytes = bytes;
            });
        }
    }

    /// <summary>
    /// Wraps one AssetBundle loaded from a file under BundlePath or from a byte array,
    /// synchronously or asynchronously. Synchronous loads are marked loaded at once; asynchronous
    /// ones become usable only after IsDoneLoadingAsync sees the request finish and copies its
    /// assetBundle.
    /// </summary>
    class Bundle
    {
        public string BundleName;
        bool _loaded;
        bool _rawLoad; //indicates that the bundle is loaded from memory rather than from a file
        AssetBundle _assetBundle;
        AssetBundleCreateRequest _asyncLoadRequest;

        public Bundle(string name, bool async = false, byte[] fromMemory = null)
        {
            BundleName = name;
            if (async)
            {
                if (fromMemory == null)
                {
                    string path = Path.Combine(BundlePath, BundleName);
                    _asyncLoadRequest = AssetBundle.LoadFromFileAsync(path);
                    _asyncLoadRequest.allowSceneActivation = true;
                }
                else
                {
                    _rawLoad = true;
                    _asyncLoadRequest = AssetBundle.LoadFromMemoryAsync(fromMemory);
                    _asyncLoadRequest.allowSceneActivation = true;
                }
            }
            else
            {
                try
                {
                    if (fromMemory == null)
                    {
                        string path = Path.Combine(BundlePath, BundleName);
                        _assetBundle = AssetBundle.LoadFromFile(path);
                    }
                    else
                    {
                        _assetBundle = AssetBundle.LoadFromMemory(fromMemory);
                    }
                }
                catch
                {
                    // Any exception from the synchronous load is replaced by this one, so the
                    // original exception type and message are lost.
                    throw new System.InvalidOperationException("Failed to load AssetBundle " + BundleName + "!");
                }
                _loaded = true;
            }
        }
        public bool IsDoneLoadingAsync()
        {
            // Only asynchronous bundles reach the request check; synchronous ones set _loaded in
            // the constructor and have no request.
            if (!_loaded)
            {
                if (_asyncLoadRequest.isDone)
                {
                    Debug.Log("BundleManager: loaded bundle " + BundleName + (_rawLoad ? " from memory" : ""));
                    _assetBundle = _asyncLoadRequest.assetBundle;
                    _loaded = true;
                    return true;
                }
                return false;
            }
            return true;
        }

        public void UnloadCompressedData()
        {
            _assetBundle.Unload(false);
        }

        public UnityEngine.Object LoadAsset(string name)
        {
            // Each accessor returns null while the asynchronous load is still running instead of
            // waiting for it.
            return IsDoneLoadingAsync() ? _assetBundle.LoadAsset(name) : null;
        }

        public T LoadAsset<T>(string name) where T : UnityEngine.Object
        {
            return IsDoneLoadingAsync() ? _assetBundle.LoadAsset<T>(name) : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return IsDoneLoadingAsync() ? _assetBundle.LoadAssetAsync(name) : null;
        }

        public UnityEngine.Object[] LoadAllAssets()
        {
            return IsDoneLoadingAsync() ? _assetBundle.LoadAllAssets() : null;
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return IsDoneLoadingAsync() ? _assetBundle.LoadAllAssetsAsync() : null;
        }

        public void Delete()
        {
            // Unload(true) also destroys every asset loaded from the bundle, unlike the
            // Unload(false) above; a bundle still loading is left alone.
            if (IsDoneLoadingAsync())
                _assetBundle.Unload(true);
        }
    }

    public static float ProgressForLoadSceneBundlesAsync
    {
        get
        {
            if (AssetBundlesDisabled)
                return 1;
            
            // A fraction, e.g. 3 of 4 gives 0.75; a negative total reads as 1.
            return _totalLoadProgress > 0 ? (float)_currentLoadProgress / _totalLoadProgress : _totalLoadProgress >= 0 ? 0 : 1;
    }
    }
    static int _totalLoadProgress;
    static int _currentLoadProgress;

    static Bundle _prefabBundle = null;
    static Bundle _sceneBundle = null;
    static Bundle _shaderBundle = null;
    static Bundle _audioBundle = null;
    static Bundle _otherBundle = null;
    static List<Bundle> _loadedDependencyBundles = new List<Bundle>();
    static List<Bundle> _loadingBundles;
    static TextAsset _rawDependencyList = null;
    static List<SceneBundleDependencies> _dependencyList = new List<SceneBundleDependencies>();
    static List<string> _bundleList = new List<string>();
    static Dictionary<string, ByteBundle> _byteBundlesInMemory = new Dictionary<string, ByteBundle>();
    static AssetBundleRequest _rawDepLoad;

    /// <summary>
    /// Returns null when bundles are disabled, when the audio bundle was never created, or while it
    /// is still loading; a named asset that is not an AudioClip makes the cast throw.
    /// </summary>
    public static AudioClip LoadAudioClipFromBundle(string clipName)
    {
        if (AssetBundlesDisabled)
            return null;

        AudioClip clip = null;

        if (_audioBundle != null)
        {
            clip = (AudioClip)_audioBundle.LoadAsset(clipName);
        }

        return clip;
    }

    /// <summary>
    /// Needs Awake to have created all five bundles with bundles enabled, and each to have finished
    /// loading, since _assetBundle is set only then.
    /// </summary>
    public static void UnloadCompressedData()
	{
        _prefabBundle.UnloadCompressedData();
        _sceneBundle.UnloadCompressedData();
        _shaderBundle.UnloadCompressedData();
        _audioBundle.UnloadCompressedData();
        _otherBundle.UnloadCompressedData();
    }
}
