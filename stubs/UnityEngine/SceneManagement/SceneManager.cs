// Stand-in for the Unity engine: scenes. Scenes are engine content that is not written, so loading one that isn't there logs Unity's error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int _handle;

        internal Scene(int handle)
        {
            _handle = handle;
        }

        public int handle
        {
            get { return _handle; }
        }

        public bool isLoaded
        {
            get { return IsValid(); }
        }

        public bool IsValid()
        {
            return _handle > 0 && SceneManager.Names.ContainsKey(_handle);
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other)._handle == _handle;
        }

        public override int GetHashCode()
        {
            return _handle;
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        // Scenes of the build that hold nothing (a test adds them): these load as Unity loads them.
        internal static readonly HashSet<string> EmptyScenes = new HashSet<string>();
        private static Scene _activeScene;
        private static int _lastHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            Reset();
        }

        internal static Scene DontDestroyOnLoadScene
        {
            get { return new Scene(-1); }
        }

        internal static void Reset()
        {
            Names.Clear();
            Names[1] = string.Empty;
            _activeScene = new Scene(1);
            _lastHandle = 1;
            EmptyScenes.Clear();
        }

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                return false;
            }
            _activeScene = scene;
            return true;
        }

        /// <summary>
        /// Only a scene whose stored name equals the argument exactly is found; Unity also accepts
        /// the scene's path.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (var entry in Names)
            {
                if (entry.Value == name)
                {
                    return new Scene(entry.Key);
                }
            }
            return new Scene(0);
        }

        /// <summary>
        /// The scene is named on this call and sceneLoaded fires before it returns; Unity's
        /// LoadScene finishes loading only in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// The load ends within this call, and the returned operation only stands for it:
        /// sceneLoaded has already fired, whereas Unity's async load completes over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!EmptyScenes.Contains(sceneName))
            {
                LogMissing(sceneName);
                return null;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in PlayerLoop.GameObjects.Where(g => g.transform.parent == null && Names.ContainsKey(g.scene.handle)).ToArray())
                {
                    Object.Destroy(root);
                }
                Names.Clear();
            }
            var scene = new Scene(++_lastHandle);
            Names[scene.handle] = sceneName;
            if (mode == LoadSceneMode.Single)
            {
                _activeScene = scene;
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
            return new AsyncOperation();
        }

        private static void LogMissing(string sceneName)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
        }
    }
}
