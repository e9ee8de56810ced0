/*
 * Debug view page that shows Unity Profiler memory totals and, for each finished non-scene bundle
 * the resource package manager reports as loaded, how many assets it holds and their runtime size
 * per resource type. Per-bundle figures are computed once by AnalizeMemoryUsage and cached in
 * _usages. Holding the first joystick button while the view is active runs FindUnmappedResources.
 * It collects the instance IDs of all assets in those bundles, totals every in-memory object
 * outside that set into _unmapped, and writes one log file per resource type. PrintContent then
 * shows the unmapped totals above the bundle list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Code.Scripts.DebugView;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.Profiling;
using Object = UnityEngine.Object;

namespace GalsaNia.BlackMirror.ResourceSystem
{
    public class ResourceMemoryDebugMode : AbstractDebugMode
    {
        /// <summary>
        /// Filled lazily by Manager; while the service locator returns null, the lookup repeats on
        /// each access.
        /// </summary>
        IResourcePackageManager _manager;

        protected IResourcePackageManager Manager
        {
            get
            {
                if (_manager == null)
                    _manager = ServiceLocator.GetService<IResourcePackageManager>();

                return _manager;
            }
        }

        /// <summary>
        /// Null when the manager is missing or does not implement the debug interface; PrintContent
        /// then stops after the system and unmapped sections.
        /// </summary>
        protected IResourcePackageDebugProvider DebugProvider
        {
            get { return Manager as IResourcePackageDebugProvider; }
        }

        class MemoryUsage
        {
            public AssetBundleData Data;
            public Dictionary<ResourceManifest.ResourceType, int> Count;
            public Dictionary<ResourceManifest.ResourceType, long> Bytes;

            public MemoryUsage(AssetBundleData data)
            {
                Data = data;
                Count = new Dictionary<ResourceManifest.ResourceType, int>();
                Bytes = new Dictionary<ResourceManifest.ResourceType, long>();

                // Every resource type gets a zero entry up front, so the ++ and += in the
                // analysers and the lookups in PrintContent never meet a missing key.
                foreach (Enum t in Enum.GetValues(typeof(ResourceManifest.ResourceType)))
                {
                    Count[(ResourceManifest.ResourceType)t] = 0;
                    Bytes[(ResourceManifest.ResourceType)t] = 0L;
                }
            }
        }


        /// <summary>
        /// An entry is written once per bundle and never refreshed or removed here, so a bundle's
        /// figures reflect its assets at the first draw after it finished loading.
        /// </summary>
        readonly Dictionary<AssetBundleData, MemoryUsage> _usages = new Dictionary<AssetBundleData, MemoryUsage>();
        public override string Name { get { return "ResourceMemoryUsage"; } }
        public override int Priority { get { return 12; } }
        public override string Description { get { return "Trace Memory Usage\nPress [X/A] to find unmapped resource usage"; } }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);
            // GetKey is true on every frame the button is held, so the scan and the log writing
            // run once per such frame.
            if (viewEnabled && _active && Input.GetKey(KeyCode.Joystick1Button0))
            {
                FindUnmappedResources();
            }
        }

        public override void PrintContent()
        {
            GUILayout.Label("System Memory Usage", CreateFontStyle(12, FontStyle.Bold, FontColor.Normal, TextAnchor.UpperLeft));
            GUILayout.Label("System Reserved: " + ResourceUtil.GetMegabyteMemoryString(Profiler.GetTotalReservedMemory()) + " MB", CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
            GUILayout.Label("System Used: " + ResourceUtil.GetMegabyteMemoryString(Profiler.GetTotalAllocatedMemory()) + " MB", CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
            GUILayout.Label("System Unused: " + ResourceUtil.GetMegabyteMemoryString(Profiler.GetTotalUnusedReservedMemory()) + " MB", CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
            GUILayout.Label("Mono: " + ResourceUtil.GetMegabyteMemoryString(Profiler.GetMonoUsedSize()) + " / " + ResourceUtil.GetMegabyteMemoryString(Profiler.GetMonoHeapSize()) + " MB", CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
            GUILayout.Label("Temp Alloc: " + ResourceUtil.GetMegabyteMemoryString(Profiler.GetTempAllocatorSize()) + " MB", CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
            GUILayout.Space(5);

            // Null until the first scan, so this section appears only after the button has been
            // used; types with zero objects are hidden.
            if (_unmapped != null)
            {
                GUILayout.Label("Unmapped resources", CreateFontStyle(12, FontStyle.Bold, FontColor.Normal, TextAnchor.UpperLeft));
                foreach (Enum t in Enum.GetValues(typeof(ResourceManifest.ResourceType)))
                {
                    var type = (ResourceManifest.ResourceType)t;
                    if (_unmapped.Count[type] == 0)
                        continue;

                    GUILayout.Label(ResourceUtil.GetMegabyteMemoryString(_unmapped.Bytes[type]) + " MB " + type, CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
                }
                GUILayout.Space(5);
            }

            if (DebugProvider == null)
                return;

            foreach (var data in DebugProvider.GetLoadedPackages())
            {
                // Scene bundles and bundles still loading are skipped, the same filter
                // FindUnmappedResources uses to build its known set.
                if (data.IsSceneBundle)
                    continue;

                if (!data.IsDone)
                    continue;

                if (!_usages.ContainsKey(data))
                    AnalizeMemoryUsage(data);

                String bundleName = data.Name;
                // Packaged bundles show package name and budget, other bundles their own name;
                // green marks a requested bundle, red one that is not.
                if (data.Package != null)
                    bundleName = data.Package.Name + " (" + data.Package.BudgetName + ")";

                GUILayout.Label(bundleName, CreateFontStyle(12, FontStyle.Bold, data.IsRequested ? FontColor.Green : FontColor.Red, TextAnchor.UpperLeft));
                foreach (Enum t in Enum.GetValues(typeof(ResourceManifest.ResourceType)))
                {
                    var type = (ResourceManifest.ResourceType)t;
                    if (_usages[data].Count[type] == 0)
                        continue;

                    GUILayout.Label(ResourceUtil.GetMegabyteMemoryString(_usages[data].Bytes[type]) + " MB " + type, CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
                }
                GUILayout.Space(5);
            }

        }

        /// <summary>
        /// Sums Profiler.GetRuntimeMemorySize per asset into its resource type, e.g. two assets of
        /// one type sized 1000 and 3000 bytes leave Count 2 and Bytes 4000; the result replaces any
        /// earlier entry for the bundle.
        /// </summary>
        void AnalizeMemoryUsage(AssetBundleData data)
        {
            var usage = new MemoryUsage(data);
            foreach (Object obj in data.GetAssets<Object>())
            {
                ResourceManifest.ResourceType type = obj.GetResourceType();
                usage.Count[type]++;
                usage.Bytes[type] += Profiler.GetRuntimeMemorySize(obj);
            }

            _usages[data] = usage;
        }

        class AssetInfo
        {
            public int InstanceId;
            public int Bytes;
            public string Name;
            public Type Type;
            public ResourceManifest.ResourceType ResourceType;
        }


        private void FindUnmappedResources()
        {
            // List all resources known to Resource System
            var known = new HashSet<int>();
            // Only IDs are kept, so an object counts as known if any finished non-scene bundle
            // returns it from GetAssets.
            foreach (AssetBundleData data in DebugProvider.GetLoadedPackages())
            {
                if (!data.IsDone || data.IsSceneBundle)
                    continue;

                foreach (Object obj in data.GetAssets<Object>())
                {
                    known.Add(obj.GetInstanceID());
                }
            }

            // This fresh tally replaces the previous scan's results and is what PrintContent shows
            // from now on.
            _unmapped = new MemoryUsage(null);
            var assets = new Dictionary<ResourceManifest.ResourceType, List<AssetInfo>>();
            // Every type gets a list, so a log file is written for each resource type even when it
            // has no unmapped objects.
            foreach (Enum t in Enum.GetValues(typeof(ResourceManifest.ResourceType)))
            {
                assets.Add((ResourceManifest.ResourceType)t, new List<AssetInfo>());
            }

            // List all resources in memory and check if it does not belong to ResourceManager
            foreach (Object obj in Resources.FindObjectsOfTypeAll(typeof(Object)))
            {
                // FindObjectsOfTypeAll returns every loaded object, so components, scene objects
                // and engine-created objects also land in the unmapped totals.
                if (!known.Contains(obj.GetInstanceID()))
                {
                    ResourceManifest.ResourceType type = obj.GetResourceType();
                    var bytes = Profiler.GetRuntimeMemorySize(obj);

                    _unmapped.Count[type]++;
                    _unmapped.Bytes[type] += bytes;

                    assets[type].Add(new AssetInfo
                    {
                        InstanceId = obj.GetInstanceID(),
                        Bytes = bytes,
                        Name = obj.name,
                        Type = obj.GetType(),
                        ResourceType = type
                    });
                }
            }
            // One timestamp is taken before writing so every file from this scan shares it in its
            // name.
            var now = DateTime.Now;
            foreach (var kv in assets)
            {
                var filename = GetLogFilename(now, kv.Key.ToString());

                using (StreamWriter sw = File.CreateText(filename))
                {
                    sw.WriteLine("Size: " + ResourceUtil.GetMegabyteMemoryString(_unmapped.Bytes[kv.Key]));
                    sw.WriteLine("Count: " + _unmapped.Count[kv.Key]);
                    sw.WriteLine();
                    // Largest first, ties by name, e.g. rows (200 bytes, B), (300, C), (200, A)
                    // are written as C, A, B; columns are size, instance ID, name and full type
                    // name.
                    foreach (var i in kv.Value.OrderByDescending(a => a.Bytes).ThenBy(a => a.Name))
                    {
                        sw.WriteLine("{0}\t{1}\t{2}\t{3}", ResourceUtil.GetMegabyteMemoryString(i.Bytes), i.InstanceId, i.Name, i.Type.FullName);
                    }
                    sw.Close();
                }
                Debug.Log("created log: " + filename);
            }
        }

        private string GetLogFilename(DateTime time, string type)
        {
            // Names combine the scan time to the second, the word unmapped and the type, so a
            // repeat scan within the same second overwrites the earlier files, since
            // File.CreateText truncates.
            return System.IO.Path.Combine(Application.dataPath, time.ToString("yyyy-MM-dd HHmmss") + " unmapped " + type + ".log");
        }

        MemoryUsage _unmapped;
    }
}
