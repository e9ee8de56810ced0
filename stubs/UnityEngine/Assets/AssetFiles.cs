// Stand-in for the Unity engine: AssetFiles, how a plain file becomes an asset, for asset bundles (folders) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        private static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".csv", ".bytes", ".manifest", ".html", ".htm", ".yaml" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private const string AudioExtension = ".wav";
        // An animation clip: JSON of its length in seconds, {"length":1.5}; its curves are not carried here.
        private const string AnimationExtension = ".anim";
        // A ScriptableObject asset: JSON of its serialized fields, with "m_Script" naming its class, as Unity's .asset files name it.
        private const string ScriptableObjectExtension = ".asset";
        private const string SceneExtension = ".unity";
        // A prefab is engine content: a test builds one in code and saves it into a bundle folder (SavePrefab). The
        // file marks it there; the prefab itself stays in memory, out of the world.
        private const string PrefabExtension = ".prefab";
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type> _scriptTypes = new Dictionary<string, Type>();

        public static bool IsAsset(string file)
        {
            var extension = Extension(file);
            return TextExtensions.Contains(extension) || ImageExtensions.Contains(extension)
                || extension == AudioExtension || extension == AnimationExtension || extension == ScriptableObjectExtension || extension == PrefabExtension;
        }

        public static bool IsScene(string file)
        {
            return Extension(file) == SceneExtension;
        }

        // Keeps a copy of the prefab, as Unity's editor saves one, under the file; the object built stays as it is.
        internal static void SavePrefab(GameObject prefab, string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, prefab.name);
            _prefabs[Path.GetFullPath(file)] = Cloner.CopyAsset(prefab);
        }

        // The files under a folder, as paths relative to it with '/' separators, in a fixed order.
        public static List<string> RelativeFiles(string root)
        {
            if (!Directory.Exists(root))
            {
                return new List<string>();
            }
            return Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(root, f).Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToList();
        }

        // Loads a file once per cache; a later load gives the same object unless it was destroyed.
        public static Object Load(Dictionary<string, Object> cache, string file)
        {
            Object asset;
            if (cache.TryGetValue(file, out asset) && asset != null)
            {
                return asset;
            }
            asset = Load(file);
            if (asset != null)
            {
                cache[file] = asset;
            }
            return asset;
        }

        private static Object Load(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            var extension = Extension(file);
            var name = Path.GetFileNameWithoutExtension(file);
            var bytes = File.ReadAllBytes(file);
            Object asset = null;
            if (TextExtensions.Contains(extension))
            {
                asset = new TextAsset(bytes);
            }
            else if (ImageExtensions.Contains(extension))
            {
                var texture = new Texture2D(2, 2);
                if (texture.LoadImage(bytes))
                {
                    asset = texture;
                }
                else
                {
                    Object.DestroyImmediate(texture);
                }
            }
            else if (extension == AudioExtension)
            {
                asset = AudioClip.LoadWav(name, bytes);
            }
            else if (extension == AnimationExtension)
            {
                asset = LoadAnimationClip(file, File.ReadAllText(file));
            }
            else if (extension == ScriptableObjectExtension)
            {
                asset = LoadScriptableObject(file, File.ReadAllText(file));
            }
            else if (extension == PrefabExtension)
            {
                // each load gives a copy of its own, as Unity reads one from the bundle's file
                GameObject prefab;
                if (_prefabs.TryGetValue(Path.GetFullPath(file), out prefab))
                {
                    asset = Cloner.CopyAsset(prefab);
                }
            }
            if (asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        private static AnimationClip LoadAnimationClip(string file, string json)
        {
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    JsonElement length;
                    if (document.RootElement.ValueKind == JsonValueKind.Object
                        && document.RootElement.TryGetProperty("length", out length)
                        && length.ValueKind == JsonValueKind.Number)
                    {
                        return new AnimationClip(Path.GetFileNameWithoutExtension(file), (float)length.GetDouble());
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("JSON parse error in '" + file + "': " + e.Message);
                return null;
            }
            Debug.LogError("The animation clip '" + file + "' has no length.");
            return null;
        }

        private static ScriptableObject LoadScriptableObject(string file, string json)
        {
            string script = null;
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    JsonElement value;
                    if (document.RootElement.ValueKind == JsonValueKind.Object
                        && document.RootElement.TryGetProperty("m_Script", out value)
                        && value.ValueKind == JsonValueKind.String)
                    {
                        script = value.GetString();
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("JSON parse error in '" + file + "': " + e.Message);
                return null;
            }
            var type = script == null ? null : FindScriptType(script);
            if (type == null)
            {
                Debug.LogWarning("The referenced script (" + (script ?? "Unknown") + ") on this ScriptableObject is missing! (" + file + ")");
                return null;
            }
            return ScriptableObject.Create(type, instance => JsonUtility.Overwrite(json, instance));
        }

        private static Type FindScriptType(string script)
        {
            Type type;
            if (_scriptTypes.TryGetValue(script, out type))
            {
                return type;
            }
            var candidates = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .Where(t => typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            type = candidates.FirstOrDefault(t => t.FullName == script) ?? candidates.FirstOrDefault(t => t.Name == script);
            if (type != null)
            {
                _scriptTypes[script] = type;
            }
            return type;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static string Extension(string file)
        {
            return Path.GetExtension(file).ToLowerInvariant();
        }
    }
}
