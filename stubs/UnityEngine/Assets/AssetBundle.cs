// Stand-in for the Unity engine: AssetBundle, a folder whose files are its assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();
        private readonly string _root;
        private readonly List<string> _assetPaths;
        private readonly List<string> _scenePaths;
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        private AssetBundle(string root)
        {
            _root = root;
            var files = AssetFiles.RelativeFiles(root);
            _assetPaths = files.Where(AssetFiles.IsAsset).ToList();
            _scenePaths = files.Where(AssetFiles.IsScene).ToList();
            name = Path.GetFileName(root);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            var root = Path.GetFullPath(path);
            // A bundle here is a folder of loose files instead of an archive; a missing folder
            // gives Unity's error and null.
            if (!Directory.Exists(root))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (_loaded.ContainsKey(root))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle(root);
            _loaded.Add(root, bundle);
            return bundle;
        }


        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(path);
        }

        public bool Contains(string name)
        {
            return Find(name).Any();
        }

        public string[] GetAllAssetNames()
        {
            // Unity lists lowercase project paths starting with assets/; here they are the
            // lowercase paths relative to the bundle folder.
            return _assetPaths.Select(p => p.ToLowerInvariant()).ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return _scenePaths.ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            CheckArguments(name, type);
            return Find(name).Select(Load).FirstOrDefault(a => a != null && type.IsInstanceOfType(a));
        }

        private static void CheckArguments(string name, Type type)
        {
            if (name == null)
            {
                throw new NullReferenceException("The input asset name cannot be null.");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("The input asset name cannot be empty.");
            }
            if (type == null)
            {
                throw new NullReferenceException("The input type cannot be null.");
            }
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            CheckArguments(name, type);
            return new AssetBundleRequest(() =>
            {
                var asset = LoadAsset(name, type);
                return asset == null ? new Object[0] : new[] { asset };
            });
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public Object[] LoadAllAssets(Type type)
        {
            return _assetPaths.Select(Load).Where(a => a != null && type.IsInstanceOfType(a)).ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest(LoadAllAssets);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            _loaded.Remove(_root);
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in _assets.Values)
                {
                    DestroyImmediate(asset, true);
                }
            }
            _assets.Clear();
            DestroyImmediate(this, true);
        }

        // A fresh start of the player has no bundle loaded; for PlayerLoop.Reset.
        internal static void UnloadAll()
        {
            foreach (var bundle in _loaded.Values.ToArray())
            {
                bundle.Unload(true);
            }
        }

        // Unity finds a bundle's asset by its path, its file name or its name, ignoring case.
        private IEnumerable<string> Find(string name)
        {
            var key = name.Replace('\\', '/').ToLowerInvariant();
            return _assetPaths.Where(p =>
            {
                var path = p.ToLowerInvariant();
                return path == key || Path.GetFileName(path) == key || Path.GetFileNameWithoutExtension(path) == key;
            });
        }

        private Object Load(string assetPath)
        {
            if (_destroyed)
            {
                return null;
            }
            return AssetFiles.Load(_assets, Path.Combine(_root, assetPath));
        }
    }
}
