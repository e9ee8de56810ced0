/*
 * Loads one Unity asset bundle asynchronously as a job, then serves its assets and answers scene
 * queries. Execute checks the file name and hands LoadAsync to a coroutine runner from the service
 * locator. LoadAsync opens the bundle, loads every asset unless it is a scene bundle, runs the
 * queued post actions, then sets IsDone. Progress runs from 0 to 0.1 while opening and from 0.1 to
 * 1 while loading assets. Unload drops the asset list and unloads the bundle.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.ResourceSystem {
    public class AssetBundleData : IJob, IResourcePackageOp {

        private AssetBundle _bundle;
        private UnityEngine.Object[] _assets;
        private string[] _assetNames;
        private List<Action> _postActions = new List<Action>();
        /// <summary>
        /// Holds distinct requester names; IsRequested stays true while any remain.
        /// </summary>
        private List<string> _requesters = new List<string>(); 

        public AssetBundleData() {
            MayExecute = true;
            IsDone = false;
            IsRunning = false;
        }

        public string Name { get; set; }
        public bool IsDone { get; private set; }
        public bool IsRunning { get; private set; }
        public bool MayExecute { get; set; }
        public float Progress { get; private set; }
        public string AssetBundleFileName { get; set; }
        public string BasePathName { get; set; }
        public bool IsSceneBundle { get; set; }
        public bool IsRequested { get { return _requesters.Count > 0; } }
        public IEnumerable<string> Requesters { get { return _requesters; } }

        public ResourceManifest.PackageMapping Package { get; set; }
        
        public void AddRequester(string requester) {
            if (!_requesters.Contains(requester)) {
                _requesters.Add(requester);
            }
        }

        public void RemoveRequester(string requester) {
            _requesters.Remove(requester);
        }

        public void Execute() {
            if (string.IsNullOrEmpty(AssetBundleFileName)) {
                throw new ArgumentException("AssetBundleFileName is not set");
            }
            // The name is checked before the coroutine starts, so an unset name throws here rather
            // than inside the coroutine.
            ServiceLocator.GetService<ICoroutineRoot>().RunAsync(LoadAsync());
            IsRunning = true;
        }

        public event Action OnComplete;

        public void Complete() {
            if (OnComplete != null) {
                OnComplete();
            }
            IsRunning = false;
        }

        private IEnumerator LoadAsync() {
            // A missing path is only logged; loading still goes ahead and a failed open is caught
            // by the null check below.
            if (!File.Exists(AssetBundleFileName) && !Directory.Exists(AssetBundleFileName)) {
                Debug.LogError("AssetBundle '" + AssetBundleFileName + "' does not exist!");
            }

            var createRequest = AssetBundle.LoadFromFileAsync(AssetBundleFileName);
            while (!createRequest.isDone) {
                // Opening maps onto the first tenth of Progress; for example, an open progress of
                // 0.5 gives 0.05.
                Progress = Mathf.Lerp(0f, 0.1f, createRequest.progress);
                yield return null;
            }

            _bundle = createRequest.assetBundle;
            if (_bundle == null) {
                Debug.LogError("Bundle '" + AssetBundleFileName + "' was not loaded!");
                // On failure, post actions are skipped and the asset arrays stay unset.
                IsDone = true;
                yield break;
            }

            // Scene bundles load no assets, so _assets and _assetNames remain null for them.
            if (!IsSceneBundle) {
                var loadRequest = createRequest.assetBundle.LoadAllAssetsAsync();
                while (!loadRequest.isDone) {
                    // Asset loading fills the rest of the range; for example, a load progress of
                    // 0.5 gives 0.1 + 0.9 × 0.5 = 0.55.
                    Progress = Mathf.Lerp(0.1f, 1f, loadRequest.progress);
                    yield return null;
                }

                _assets = loadRequest.allAssets;
                _assetNames = _bundle.GetAllAssetNames();
            }

            // Post actions run once, after assets load and before IsDone is set, so actions added
            // later are never run.
            foreach (var post in _postActions) {
                post();
            }
            
            IsDone = true;
            
        }

        public void AddPostAction(Action action) {
            _postActions.Add(action);
        }

        public T GetAsset<T>(string name) where T : UnityEngine.Object {
            if (!string.IsNullOrEmpty(BasePathName)) {
                // For example, BasePathName "Art" and name "hero.png" give "Art/hero.png"; any
                // backslashes from Path.Combine become forward slashes.
                name = Path.Combine(BasePathName, name).Replace('\\', '/');
            }
            return _bundle.LoadAsset<T>(name);
        }

        public IEnumerable<T> GetAssets<T>(Func<T, bool> where = null) where T : UnityEngine.Object {
            foreach (var asset in _assets) {
                if (!(asset is T)) {
                    continue;
                }

                // The filter only sees assets that already passed the type check.
                if (where != null && !@where(asset as T)) {
                    continue;
                }

                yield return asset as T;
            }
        }

        public bool HasScene(string sceneName) {
            if (_bundle == null) {
                return false;
            }
            // Compares only the file name without folder or extension, so the path
            // "Levels/Forest.unity" matches "Forest".
            return _bundle.GetAllScenePaths().Any(p => Path.GetFileNameWithoutExtension(p) == sceneName);
        }

        public void Unload() {
            _assets = null;

            if (_bundle != null) {
                // Passing true also destroys objects already loaded from this bundle.
                _bundle.Unload(true);
            }
        }
    }
}
