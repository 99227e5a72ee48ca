/*
 * Creates and keeps one persistent manager GameObject for the audio system. It exposes static
 * access to that manager, its config, a pool manager and a once-per-frame clamped time scale.
 * CreateInstance returns the existing Instance if one is set. Otherwise it stores the config and
 * adds the component, whose Awake registers it as Instance, marks it DontDestroyOnLoad and links
 * the pool. OnDestroy clears Instance and Transform, so a later CreateInstance builds a new
 * manager.
 */
using UnityEngine;

namespace Selnevex
{
    ///
    /// Selnevex component manager
    ///


    [AddComponentMenu("")]
    public class ZManager : MonoBehaviour
    {
        public static ZManager Instance;
        public static Transform Transform { get; private set; }
        public static ZConfig  Config;

        private static ZPoolManager         _pool;      
        public static ZPoolManager Pool
        {
            get { return _pool; }
        }


        ///
        /// Creates the persistent instances of these components
        ///
        
        public static ZManager CreateInstance(ZConfig config)
        {
            // Repeat calls return the existing manager and ignore the new config.
            if (Instance != null)
                return Instance;
            
            Config = config;
            
            var managerGameObject = new GameObject("ZManager");
            Transform = managerGameObject.transform;
         
            
            // AddComponent on a new, active GameObject runs Awake at once, so Instance is already
            // set when this returns.
            return managerGameObject.AddComponent<ZManager>();
        }

        public void Awake()
        {
            // A duplicate destroys only its own component and leaves its GameObject in place.
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }

            // Always setup these as Singleton components
            Instance = this;
            DontDestroyOnLoad(gameObject);
            
            // Setup the managers active in the scene
            SetupSystems();
        }

        public void OnDestroy()
        {
            Quit();
        }

        internal void Quit(bool warning = true)
        {
            // Only the registered instance clears the statics, so a destroyed duplicate leaves the
            // live manager's references intact.
            if (Instance != this)
                return;

            Instance = null;
            Transform = null;
        }

        private void SetupSystems()
        {
            // This reuses an existing ZPoolManager.Instance before constructing a new one. Because
            // _pool is static, it survives the manager being recreated.
            if (_pool == null)
            {
                if (ZPoolManager.Instance != null)
                {
                    _pool = ZPoolManager.Instance;
                    return;
                }
                
                _pool = new ZPoolManager();
            }
        }
        
        //note: caching result every frame since this will be queried every frame by all the audios
        private static int   _lastTimeScaleFrame;
        private static float _internalTimeScale;
        public static float TimeScale
        {
            get
            {
                // Time.timeScale is read and clamped to 0–4 at most once per frame. For example, a
                // timeScale of 6 gives every caller 4 for that frame.
                if (_lastTimeScaleFrame == Time.frameCount)
                    return _internalTimeScale;
                {
                    _lastTimeScaleFrame = Time.frameCount;
                    _internalTimeScale  = Mathf.Clamp(Time.timeScale, 0f, 4f);
                    return _internalTimeScale;
                }
            }
        }
    }
}
