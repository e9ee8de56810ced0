/*
 * Keeps one asset representation on screen while requests may change it at any time. PreloadAsset
 * records the request and starts a package-loading job. When that job completes, OnPackageLoaded
 * drops it if a newer request superseded it, releases its package if the requested asset changed,
 * or parks it as pending while a swap runs. Otherwise it calls InstantiateAsset, whose single job
 * destroys the old asset, releases its package, builds the new one and makes it current. Finishing
 * that job starts any pending asset.
 */
#region using statements

using System;
using System.Collections;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.Assertions;

#endregion

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public abstract class AssetLoadingViewModel : InputLayerViewModel
    {
        #region IJob impl.

        /// <summary>
        /// Remembers the component it was created for, so completion handlers can compare it with
        /// the latest request or the running swap.
        /// </summary>
        protected class LoadingAssetJob : Job
        {
            public LoadingAssetJob() { }
            public IAssetRepresentationComponent Component { get; private set; }
            public void SetComponent (IAssetRepresentationComponent component)
            {
                Component = component;
            }
        }
        #endregion

        #region ViewModel Impl.

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            // Both services are resolved here, and every load, release and swap goes through them,
            // so Initialize must run before PreloadAsset.
            _jobs = ServiceLocator.GetService<IJobSystem>();
            _resources = ServiceLocator.GetService<IResourcePackageManager>();

            base.Initialize(interfaceManager);
        }

        #endregion

        #region Implementation

        private void ReleasePackage (IAssetRepresentationComponent assetComponent)
        {
            if (assetComponent == null)
                return;

            // The release is keyed by 'asset_representation ' plus the owner id, the same key
            // PreloadAsset requests with, so each release pairs with its request.
            var releaseResourcesJob = _jobs.CreateJob<LoadingAssetJob>("ReleaseAssetRepresentationPackage(" +
                assetComponent + ")");
            releaseResourcesJob.SetComponent(assetComponent);

            if (!string.IsNullOrEmpty(assetComponent.PackageName))
            {
                releaseResourcesJob.AddMainTask(0, delegate
                {
                    _resources.ReleasePackage(assetComponent.PackageName,
                        "asset_representation " + assetComponent.Owner.Id);
                });
            }
        }

        protected void PreloadAsset (IAssetRepresentationComponent assetComponent)
        {
            _requestedAsset = assetComponent;
            OnPreloadAssetStarted(_requestedAsset);

            // Only one package request is tracked. An outstanding one has its package released,
            // and because _lastPackageRequest no longer points at it, OnPackageLoaded ignores it
            // when it completes.
            if (_lastPackageRequest != null)
            {
                ReleasePackage(_lastPackageRequest.Component);
                _lastPackageRequest = null;
            }

            // A null component still gets a job, so its completion can reach
            // InstantiateAsset(null) and clear the shown asset.
            var requestResourcesJob =
                _jobs.CreateJob<LoadingAssetJob>("RequestAssetPackage(" + (assetComponent == null ? "null" : assetComponent.Owner.Id) + ")");
            requestResourcesJob.SetComponent(assetComponent);

            if (assetComponent != null && !string.IsNullOrEmpty(assetComponent.PackageName))
            {
                var resourcesProcess = _resources.RequestPackage(assetComponent.PackageName,
                    "asset_representation " + assetComponent.Owner.Id) as IJob;
                // The job only waits on the request when the returned object is an IJob.
                if (resourcesProcess != null)
                    requestResourcesJob.AddSubJob(0, resourcesProcess);
            }

            requestResourcesJob.OnComplete += delegate { OnPackageLoaded(requestResourcesJob); };
            _lastPackageRequest = requestResourcesJob;
        }

        private void InstantiateAsset (IAssetRepresentationComponent assetComponent)
        {
            // Callers check _currentInstantiationJob first; only one swap may run at a time.
            if (_currentInstantiationJob != null)
                throw new Exception();

            var changeAssetJob = _jobs.CreateJob<LoadingAssetJob>("ChangeAssetRepresentation(" + assetComponent + ")");
            changeAssetJob.SetComponent(assetComponent);
            _currentInstantiationJob = changeAssetJob;

            var oldAsset = _currentAsset;
            var destroyCoroutine = _jobs.CreateJob<CoroutineJob> ("UnloadAsset(" + oldAsset + ")");
            destroyCoroutine.Operation = DestroyAssetAsync(oldAsset);
            var instantiateCoroutine = this._jobs.CreateJob<CoroutineJob>("InstantiateAsset(" + assetComponent + ")");
            instantiateCoroutine.Operation = this.InstantiateAssetAsync(assetComponent);

            // Keys 0 and 1 tear down and release the old asset, and 100 and 101 build the new one
            // and record it. The release task reads _currentAsset when it runs, and that still
            // holds the old asset because only the task at 101 replaces it.
            changeAssetJob.AddSubJob(0, destroyCoroutine);
            changeAssetJob.AddMainTask(1, delegate() { this.OnDestroyedAsset(_currentAsset); });

            changeAssetJob.AddSubJob(100, instantiateCoroutine);
            changeAssetJob.AddMainTask(101, delegate() {
                OnInstantiatedAsset(assetComponent);
            });

            changeAssetJob.OnComplete += () => OnChangedAsset(changeAssetJob);
        }

        /// <summary>
        /// An override that skips the base leaves _currentAsset unchanged, so the next swap would
        /// destroy and release the older asset again.
        /// </summary>
        protected virtual void OnInstantiatedAsset (IAssetRepresentationComponent assetComponent)
        {
            _currentAsset = assetComponent;
        }

        private void OnDestroyedAsset (IAssetRepresentationComponent assetComponent)
        {
            this.ReleasePackage(assetComponent);
        }

        private void OnChangedAsset (LoadingAssetJob job)
        {
            // A completion from any job other than the tracked swap is treated as an error.
            if (_currentInstantiationJob == job)
                _currentInstantiationJob = null;
            else
                throw new Exception();

            //seems like we requested another model while the instantiation was finishing
            if (_pendingAssetInstantiation != null && _pendingAssetInstantiation != job.Component)
            {
                // A pending asset equal to the one just built is dropped instead. Example: A is
                // instantiating and B's package loads, so B is parked; when A's swap finishes, B
                // is instantiated here.
                InstantiateAsset(_pendingAssetInstantiation);
                _pendingAssetInstantiation = null;
            }
            else
                _pendingAssetInstantiation = null;
        }

        private void OnPackageLoaded (LoadingAssetJob preloadAssetJob)
        {
            //superseded requests were already released in PreloadAsset
            if (_lastPackageRequest != preloadAssetJob)
                return;
            // From here on the request is finished, so a later PreloadAsset will not release it a
            // second time.
            _lastPackageRequest = null;

            //wrong model, oups
            if (_requestedAsset != preloadAssetJob.Component)
            {
                // A later PreloadAsset changed the wanted asset, so this package is no longer
                // needed.
                ReleasePackage(preloadAssetJob.Component);
                return;
            }

            //wait for instantiation
            if (_currentInstantiationJob != null)
            {
                if (_currentInstantiationJob.Component == preloadAssetJob.Component)
                    return;

                // Only one asset waits at a time. For example, if B is pending during A's swap and
                // C's package loads, B's package is released and C takes its place.
                if (_pendingAssetInstantiation != preloadAssetJob.Component)
                    ReleasePackage(_pendingAssetInstantiation);
                _pendingAssetInstantiation = preloadAssetJob.Component;
                return;
            }

            InstantiateAsset(preloadAssetJob.Component);
        }

        protected abstract void OnPreloadAssetStarted (IAssetRepresentationComponent assetComponent);
        protected abstract IEnumerator InstantiateAssetAsync (IAssetRepresentationComponent assetComponent);
        protected abstract IEnumerator DestroyAssetAsync (IAssetRepresentationComponent assetComponent);

        #endregion

        #region Fields

        private IJobSystem _jobs;
        private IResourcePackageManager _resources;

        /// <summary>
        /// The latest package request still in flight; it is null once that request completes or is
        /// superseded.
        /// </summary>
        private LoadingAssetJob _lastPackageRequest;
        /// <summary>
        /// The swap in progress; while it is set, new assets wait in _pendingAssetInstantiation.
        /// </summary>
        private LoadingAssetJob _currentInstantiationJob;
        protected IAssetRepresentationComponent _requestedAsset;
        /// <summary>
        /// An asset whose package has loaded and that waits for the running swap to finish.
        /// </summary>
        private IAssetRepresentationComponent _pendingAssetInstantiation;
        private IAssetRepresentationComponent _currentAsset;

        #endregion
    }
}
