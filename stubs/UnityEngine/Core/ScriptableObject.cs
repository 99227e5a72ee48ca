// Stand-in for UnityEngine.ScriptableObject (Unity engine assets): plain data objects, CreateInstance sends Awake and OnEnable.
using System;
using Stubs;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.SendAssetMessage(asset, "Awake");
            Engine.SendAssetMessage(asset, "OnEnable");
            return asset;
        }
    }
}
