using UnityEngine;


// ReSharper disable once  CheckNamespace
namespace Selnevex
{
    ///
    /// Sets up ZSound
    ///


    [DisallowMultipleComponent]
    public class ZSetup : MonoBehaviour
    {
        public ZConfig Config;
        [System.NonSerialized]
        public bool hasManager = false;


        ///
        /// Unity events
        ///

        void Awake()
        {
            // False when no config is set or setup failed; other code can check this flag before
            // playing sound.
            hasManager = Initialize(Config);
        }


        ///
        /// Initialize ZSound
        ///
        ///   config = Configuration to use to setup ZSound.
        ///   listenerGameObject = The object with ZSetup to be listened to.
        ///

        public static bool Initialize(ZConfig config, GameObject listenerGameObject = null)
        {
            if (config == null)
            {
                Debug.LogError("Missing Selnevex Config. Selnevex Not Setup.");
                return false;
            }
            // If there is already an instance of Components and we have new configuration
            if (ZManager.Instance != null && config.DebugMode)
                Debug.LogWarning("ZManager Already Exists, But another ZSetup was created.");

            // Create the proper systems if needed
            ZManager.CreateInstance(config);



            // Sanity check, make sure ZSound was really setup
            if (ZManager.Instance == null)
            {
                Debug.LogError("Failed to initiatlize Selnevex.");
                return false;
            }

            return true;
        }
    }
}
