using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using UnityEngine;

namespace GalsaNia.BlackMirror.ResourceSystem {

    /// <summary>
    /// Loads bundles by lower-cased package name, shares each among requesters, and unloads it when
    /// the last one releases it; scenes are kept in a separate map keyed as given.
    /// </summary>
    public class AssetBundleResourcePackageManager : IResourcePackageManager, IResourcePackageDebugProvider, IInitializable {

        #region FIELDS

        private IJobSystem _jobs;
        private ResourceManifest _manifest;
        private Dictionary<string, AssetBundleData> _packages = new Dictionary<string, AssetBundleData>();
        private SceneDependencies _sceneDependencies = new SceneDependencies();
        private AssetBundleData _mainData;
        private Dictionary<string, AssetBundleData> _scenes = new Dictionary<string, AssetBundleData>();
        private ShaderVariantCollection _shaderVariantCollection;
        private List<AssetBundleData> _systemPackages = new List<AssetBundleData>();
        private bool _manifestLoaded = false;

        #endregion

        #region CONSTRUCTORS

        public AssetBundleResourcePackageManager(IJobSystem jobs) {
            _jobs = jobs;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// True only after the root manifest is read and every boot package has finished loading.
        /// </summary>
        public bool IsInitialized {
            get {
                if (!_manifestLoaded) {
                    return false;
                }

                if (_systemPackages.Any(p => !p.IsDone)) {
                    return false;
                }

                return true;
            }
        }

        public bool MayInitialize { get { return true; } }

        #endregion
        #region METHODS

        public void Initialize() {
            _sceneDependencies.FromXml(Path.Combine(PathUtil.GetGameDataPath(), "dependencies.xml"));
            // The root bundle is resolved before any manifest exists, so it is looked up directly
            // under the game data folder.
            _mainData = _jobs.CreateJob<AssetBundleData>("[AB] root");
            _mainData.AssetBundleFileName = GetBundleFileName("root");
            _mainData.OnComplete += () => {
                // Runs when the job system completes the root job, so the bundle has loaded by
                // now.
                _manifest = _mainData.GetAsset<ResourceManifest>("resources_manifest");

                _shaderVariantCollection = _mainData.GetAsset<ShaderVariantCollection>("ShaderVariants");
                if (_shaderVariantCollection != null) {
                    var now = DateTime.Now;
                    Debug.Log("Waming up shaders ...");
                    _shaderVariantCollection.WarmUp();
                    Debug.Log("Shader warmed up in " + (DateTime.Now - now).TotalMilliseconds);
                } else {
                    Debug.LogWarning("ShaderVariants were not found. Shaders are not warmed up!");
                }

                // _manifest is set first, so these paths go through each package's BudgetName
                // folder.
                foreach (var resourcePackage in _manifest.Packages.Where(p => p.LoadOnBoot)) {
                    Debug.Log("Requesting 'OnBoot' package " + resourcePackage.Name);
                    _systemPackages.Add(RequestPackage(resourcePackage.Name, "system") as AssetBundleData);
                }

                // Set last, so IsInitialized cannot turn true before the boot packages are in the
                // list.
                _manifestLoaded = true;
            };
        }

        public T GetGlobalAsset<T>(string name) where T : UnityEngine.Object {
            return _mainData.GetAsset<T>(name);
        }

        public ResourceManifest Manifest {
            get {
                return _manifest;
            }
        }

        public IAsyncOp RequestPackage(string name, string requester = null) {
            // Keys are lower-case, so "Forest" and "forest" share one entry.
            name = name.ToLower();
            if (!_packages.ContainsKey(name)) {
                var fileName = GetBundleFileName(name);
                // The length check keeps an empty name from matching the game data folder itself.
                if (File.Exists(fileName) || (name.Length > 0 && Directory.Exists(fileName))) {
                    // The job is only created and registered here; the job system starts it on a
                    // later Update.
                    var data = _jobs.CreateJob<AssetBundleData>("[AB] " + name);
                    // A package requested before the manifest loads gets no mapping and no base
                    // folder.
                    if (_manifest != null) {
                        data.Package = _manifest.GetPackageByName(name);
                    }
                    data.AssetBundleFileName = fileName;
                    data.BasePathName = GetBasePathName(name);
                    _packages.Add(name, data);

                    Debug.Log("Loading AB '" + name + "'!");

                    // Published only on the first request for a name.
                    ServiceLocator.GetService<IMessageBus>().Publish(new ResourcePackageLoadRequestedMessage(this, name, data));
                } else {
                    Debug.LogError("The requested Bundle '" + name + "' does not exist!");
                    return null;
                }
            }
            // Later requests only add their requester, and the same requester is counted once.
            _packages[name].AddRequester(requester);
            return _packages[name];
        }

        /// <summary>
        /// With a manifest entry the path is data/&lt;budget&gt;/&lt;name&gt;, with the budget
        /// lower-cased; otherwise it is data/&lt;name&gt;.
        /// </summary>
        private string GetBundleFileName(string name) {
            name = name.ToLower();
            if (_manifest != null) {
                var package = _manifest.GetPackageByName(name);
                if (package != null) {
                    return PathUtil.Combine(PathUtil.GetGameDataPath(), package.BudgetName.ToLower(), name);
                }
            }
            return PathUtil.Combine(PathUtil.GetGameDataPath(), name);

        }

        private string GetBasePathName(string name) {
            if (_manifest != null) {
                var package = _manifest.GetPackageByName(name);
                if (package != null) {
                    return package.BaseFolder;
                }
            }
            return null;
        }

        public bool IsPackageLoaded(string name) {
            name = name.ToLower();
            if (_packages.ContainsKey(name)) {
                return _packages[name].IsDone;
            }
            return false;
        }

        public bool IsSceneLoaded(string name) {
            return _scenes.ContainsKey(name) && _scenes[name].IsDone;
        }

        public T GetAsset<T>(string packageName, string resourceName) where T : UnityEngine.Object {
            packageName = packageName.ToLower();
            if (!_packages.ContainsKey(packageName)) {
                // Throws for a package never requested; one that is requested but still loading is
                // passed on.
                throw new Exception("the package '" + packageName + "' was not requested");
            }

            return _packages[packageName].GetAsset<T>(resourceName);
        }

        public IEnumerable<T> GetAssets<T>(string packageName, Func<T, bool> where = null) where T : UnityEngine.Object {
            packageName = packageName.ToLower();
            if (!_packages.ContainsKey(packageName)) {
                throw new Exception("the package '" + packageName + "' was not requested");
            }
            return _packages[packageName].GetAssets<T>(where);
        }

        public void ReleasePackage(string name, string requester = null) {
            name = name.ToLower();
            if (_packages.ContainsKey(name)) {
                _packages[name].RemoveRequester(requester);
                // Unloads and forgets the bundle only when its last requester is gone.
                if (!_packages[name].IsRequested) {
                    Debug.Log("unloading AB " + name + "!");
                    _packages[name].Unload();
                    _packages.Remove(name);
                }
            }
        }

        public void ReleaseScene(string name, string requester = null) {
            // Scene names are used as given, unlike package names, which are lower-cased.
            if (_scenes.ContainsKey(name)) {
                _scenes[name].RemoveRequester(requester);
                if (!_scenes[name].IsRequested) {
                    _scenes[name].Unload();
                    _scenes.Remove(name);
                }

                foreach (var package in _sceneDependencies.GetRequiredPackagesForLocation(name)) {
                    // Dependencies are held under requester + "_" + scene, the same key
                    // RequestScene used; a null requester with scene "town" gives "_town".
                    ReleasePackage(package, requester + "_" + name);
                }
            }
        }

        public IAsyncOp RequestScene(string name, string requester = null) {
            // A scene already requested returns null and records no further requester.
            if (_scenes.ContainsKey(name)) {
                return null;
            }

            var job = _jobs.CreateJob<Job>("RequestScene(" + name + ")");
            foreach (var package in _sceneDependencies.GetRequiredPackagesForLocation(name)) {
                var request = RequestPackage(package, requester + "_" + name) as IJob;
                // Missing dependencies come back null and are left out of the job.
                if (request != null) job.AddSubJob(0, request);
            }
            // Dependencies go in phase 0 and the scene bundle in phase 1 of the same job.
            job.AddSubJob(1, LoadSceneBundle(name, requester));

            return job;
        }

        private IJob LoadSceneBundle(string name, string requester) {

            var data = _jobs.CreateJob<AssetBundleData>("[AB] " + name + " (scene)");
            data.AssetBundleFileName = PathUtil.Combine(PathUtil.GetGameDataPath(), "scenes", name);
            data.IsSceneBundle = true;
            // The scene is registered at once, so IsSceneLoaded stays false until its bundle is
            // done.
            _scenes.Add(name, data);
            data.AddRequester(requester);

            return data;
        }

        public bool SceneExists(string name) {
            // Only scene bundles that have finished loading can match; HasScene returns false
            // before that.
            return _scenes.Values.Any(b => b != null && b.HasScene(name));
        }

        AssetBundleData IResourcePackageDebugProvider.GetPackageData(string name) {
            // Unlike the public lookups, this name is not lower-cased, and an unknown name throws.
            return _packages[name];
        }

        IEnumerable<AssetBundleData> IResourcePackageDebugProvider.GetLoadedPackages() {
            // Includes bundles still loading, since both maps take their entries at request time.
            foreach (var item in _packages.Values) {
                yield return item;
            }
            foreach (var item in _scenes.Values) {
                yield return item;
            }
        }

        #endregion
    }
}
