// Stand-in for the Unity engine: Resources, the assets read from the folder <Application.dataPath>/Resources, by path without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var root = Root;
            return Find(root, path, false).Select(f => LoadFile(root, f)).FirstOrDefault(a => a != null && systemTypeInstance.IsInstanceOfType(a));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var root = Root;
            return Find(root, path, true).Select(f => LoadFile(root, f)).Where(a => a != null && systemTypeInstance.IsInstanceOfType(a)).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(path, type);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        // The asset's data stays in memory here, so the object stays valid, as it does in Unity after it is reloaded on use.
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
            }
        }

        /// <summary>
        /// Unlike Unity, which unloads the assets nothing references any more, this method unloads
        /// nothing itself and only runs a garbage collection before handing back an operation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            return new AsyncOperation();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = PlayerLoop.FindObjects(type, true);
            if (type != typeof(GameObject) && type.IsAssignableFrom(typeof(GameObject)))
            {
                found = found.Concat(PlayerLoop.FindObjects(typeof(GameObject), true));
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        }

        private static string Root
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        // Resource paths have no extension and, as in Unity, ignore case; a folder path gives everything below it.
        private static IEnumerable<string> Find(string root, string path, bool withFolder)
        {
            var key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            return AssetFiles.RelativeFiles(root).Where(AssetFiles.IsAsset).Where(f =>
            {
                var file = f.ToLowerInvariant();
                var withoutExtension = file.Substring(0, file.Length - Path.GetExtension(file).Length);
                return withoutExtension == key || (withFolder && (key.Length == 0 || file.StartsWith(key + "/", StringComparison.Ordinal)));
            });
        }

        private static Object LoadFile(string root, string relativePath)
        {
            return AssetFiles.Load(_assets, Path.Combine(root, relativePath));
        }
    }
}
