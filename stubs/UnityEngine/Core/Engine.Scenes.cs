// Host API of the stand-in Unity engine (not Unity's): scene registration, loading and unloading.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Stubs
{
    public static partial class Engine
    {
        internal sealed class SceneData
        {
            public readonly string name;
            public bool loaded = true;

            public SceneData(string name) => this.name = name;
        }

        sealed class SceneOp
        {
            public string name;
            public LoadSceneMode mode;
            public bool unload;
            public SceneData target;
            public AsyncOperation op;   // null for LoadScene
            public int stage;
        }

        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<SceneData> loadedScenes = new List<SceneData>();
        static readonly List<SceneOp> sceneOps = new List<SceneOp>();
        static readonly Stack<SceneData> building = new Stack<SceneData>();
        static readonly SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");
        static SceneData activeScene;

        /// <summary>Registers the method that builds a scene (creates its objects); SceneManager.LoadScene runs it.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build ?? throw new ArgumentNullException(nameof(build));
        }

        internal static bool IsSceneRegistered(string name) => name != null && sceneBuilders.ContainsKey(name);

        /// <summary>Names of the scenes loaded now, in load order.</summary>
        public static List<string> LoadedScenes => loadedScenes.ConvertAll(s => s.name);

        // The scene objects join when created outside a build (an empty "Untitled" one before any load).
        internal static SceneData ActiveSceneData
        {
            get
            {
                if (activeScene == null)
                {
                    activeScene = new SceneData("Untitled");
                    loadedScenes.Add(activeScene);
                }
                return activeScene;
            }
        }

        static SceneData CurrentBuildScene => building.Count > 0 ? building.Peek() : null;

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode, bool async)
        {
            if (!IsSceneRegistered(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered (Engine.RegisterScene).");
                return null;
            }
            var op = new SceneOp { name = name, mode = mode, op = async ? new AsyncOperation() : null };
            sceneOps.Add(op);
            return op.op;
        }

        internal static AsyncOperation RequestUnload(string name)
        {
            var target = loadedScenes.FindLast(s => s.name == name);
            if (target == null)
            {
                Debug.LogError($"Scene to unload is invalid: '{name}' is not loaded.");
                return null;
            }
            if (loadedScenes.Count <= 1)
            {
                Debug.LogWarning($"Unloading the last loaded scene '{name}' is not supported.");
                return null;
            }
            var op = new SceneOp { name = name, unload = true, target = target, op = new AsyncOperation() };
            sceneOps.Add(op);
            return op.op;
        }

        // Start of each frame: LoadScene and unloads requested last frame complete; async loads reach 0.9 after one
        // frame and complete on the next (if allowSceneActivation).
        static void ProcessSceneOps()
        {
            if (sceneOps.Count == 0) return;
            foreach (var s in sceneOps.ToArray())
            {
                if (s.unload)
                {
                    sceneOps.Remove(s);
                    UnloadNow(s.target);
                    s.op.Complete();
                }
                else if (s.op == null)
                {
                    sceneOps.Remove(s);
                    LoadNow(s.name, s.mode);
                }
                else if (s.stage == 0)
                {
                    s.stage = 1;
                    s.op.progress = 0.9f;
                }
                else if (s.op.allowSceneActivation)
                {
                    sceneOps.Remove(s);
                    LoadNow(s.name, s.mode);
                    s.op.Complete();
                }
            }
        }

        static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && go.tf.parentTf == null && go.sceneData != dontDestroyScene) DestroyNow(go);
                foreach (var s in loadedScenes) s.loaded = false;
                loadedScenes.Clear();
                activeScene = null;
            }
            var scene = new SceneData(name);
            loadedScenes.Add(scene);
            if (activeScene == null) activeScene = scene;
            BuildInto(scene, sceneBuilders[name]);
        }

        static void BuildInto(SceneData scene, Action build)
        {
            building.Push(scene ?? ActiveSceneData);
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                building.Pop();
                buildDepth--;
                if (buildDepth == 0) WakeAll();
            }
        }

        static void UnloadNow(SceneData scene)
        {
            if (!scene.loaded) return;
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.tf.parentTf == null && go.sceneData == scene) DestroyNow(go);
            scene.loaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene) activeScene = loadedScenes.Count > 0 ? loadedScenes[0] : null;
        }

        static void ResetScenes()
        {
            foreach (var s in loadedScenes) s.loaded = false;
            loadedScenes.Clear();
            sceneOps.Clear();
            building.Clear();
            buildDepth = 0;
            activeScene = null;
        }
    }
}
