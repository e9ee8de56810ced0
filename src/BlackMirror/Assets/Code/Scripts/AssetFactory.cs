/*
 * Builds and tears down the Unity objects that stand for logic assets in three forms: scene
 * (logic) representations, inventory items and puzzle representations, each tracked in its own
 * dictionary from asset to the SceneObjectIdentifier on the spawned object. Public methods wrap
 * private coroutines into jobs from the job system. The create coroutines request the asset's
 * resource package, wait for it, instantiate the prefab, register the identifier with the scene
 * object map and record it, and the destroy coroutines undo this. SetTargetedContext and
 * ReleaseNonTargetedRepresentations compare the recorded scene representations with the assets
 * whose context receiver lies in both the location and chapter root contexts, destroying the rest
 * (except the current character) and, for SetTargetedContext, creating the missing ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.Animations;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class AssetFactory : IAssetFactory
    {
        /// <summary>
        /// Dependencies are only stored by the constructor; later calls use them without null
        /// checks.
        /// </summary>
        private ISceneManager _sceneManager;
        private IJobSystem _jobs;
        private IResourcePackageManager _resources;
        private IContextResourceMapping _mapping;

        /// <summary>
        /// Scene representations by asset; the presence of a key is what stops a second creation
        /// and is the set that ClearAsync and context changes walk over. An entry is added only
        /// after the prefab has been instantiated and registered.
        /// </summary>
        private Dictionary<Asset, SceneObjectIdentifier> _representations = new Dictionary<Asset, SceneObjectIdentifier>();
        /// <summary>
        /// Inventory objects by asset; their identifiers carry the asset id with an "_inventory"
        /// suffix, not the bare id.
        /// </summary>
        private Dictionary<Asset, SceneObjectIdentifier> _inventoryRepresentations = new Dictionary<Asset, SceneObjectIdentifier>();
        /// <summary>
        /// Puzzle objects by asset, instantiated under a parent given by the caller.
        /// </summary>
        private Dictionary<Asset, SceneObjectIdentifier> _puzzleRepresentations = new Dictionary<Asset, SceneObjectIdentifier>();

        public AssetFactory(ISceneManager sceneManager, IJobSystem jobs, IResourcePackageManager resources, IContextResourceMapping mapping)
        {
            _sceneManager = sceneManager;
            _jobs = jobs;
            _resources = resources;
            _mapping = mapping;
        }

        /// <summary>
        /// Passes 100 as the AddCoroutine argument, where SetTargetedContext uses 0 for removals
        /// and 1 for creations.
        /// </summary>
        public IJob Clear()
        {
            UnityJob job = _jobs.CreateJob<UnityJob>("clear_asset_factory");
            job.AddCoroutine(100, ClearAsync());
            return job;
        }

        /// <summary>
        /// Only scene representations are cleared; inventory and puzzle entries stay. Each
        /// destruction is pumped inline through MoveNext and its yields forwarded, so they run one
        /// after another inside this single coroutine.
        /// </summary>
        private IEnumerator ClearAsync()
        {
            // The keys are copied to an array because DestroyLogicRepresentationAsync removes
            // entries, which would break a live dictionary enumeration.
            foreach (Asset asset in _representations.Keys.ToArray())
            {
                IEnumerator op = DestroyLogicRepresentationAsync(asset);
                while (op.MoveNext()) yield return op.Current;
            }
        }

        /// <summary>
        /// Produces one job holding removals and creations; the location's asset id is passed on as
        /// the context id and the tag decides placement in PlaceInScene.
        /// </summary>
        public IJob SetTargetedContext(IContextProvider location, IContextProvider chapter, string tag)
        {
            UnityJob job = _jobs.CreateJob<UnityJob>("SetTargetedContext(" + AssetComponentUtility.GetAssetId(location) + "," + AssetComponentUtility.GetAssetId(chapter) + ")");

            // The game control is used only to spare the current character from removal.
            IGameControl game = ServiceLocator.GetService<IGameControl>();

            // Materialised once because GetAssetsInContext is a lazy iterator and the Contains
            // checks below would otherwise rerun the pool query for each key.
            Asset[] assetsInContext = GetAssetsInContext(location, chapter).ToArray();

            // Remove all representations from the scene that are not of the current context.
            foreach (Asset asset in _representations.Keys.Where(a => !assetsInContext.Contains(a)).ToArray())
            {
                // The current character is kept across context changes even when it is outside the
                // new context, matched by comparing its asset id with the asset's Id.
                if (AssetComponentUtility.GetAssetId(game.CurrentCharacter) == asset.Id) continue;

                job.AddCoroutine(0, DestroyLogicRepresentationAsync(asset));
            }

            // Add all logic representations into the scene.
            Asset[] addAssets = assetsInContext.Where(a => !_representations.ContainsKey(a)).ToArray();
            // Each new asset gets an equal share of overall progress: with 4 assets the segment is
            // 0.25, and asset index 2 at package progress 0.5 reports Lerp(0.5, 0.75, 0.5) =
            // 0.625. With no assets the float division gives infinity, but the loop then never
            // runs.
            float segment = 1f / addAssets.Length;
            for (int i = 0; i < addAssets.Length; i++)
            {
                Asset asset = addAssets[i];
                // A per-iteration copy is needed because a for loop variable is shared across
                // iterations, so a lambda capturing i would see its final value.
                int localI = i;

                // The progress callback is only invoked while the package request is pending, so
                // progress jumps once loading finishes.
                job.AddCoroutine(1, CreateLogicRepresentationAsync(asset, AssetComponentUtility.GetAssetId(location), tag, (p) =>
                {
                    job.SetProgress(Mathf.Lerp(segment * localI, segment * (localI + 1), p));
                }));
            }

            return job;
        }

        /// <summary>
        /// Performs the same removal step as SetTargetedContext, including sparing the current
        /// character, but adds no creations.
        /// </summary>
        public IJob ReleaseNonTargetedRepresentations(IContextProvider location, IContextProvider chapter)
        {
            UnityJob job = _jobs.CreateJob<UnityJob>("ReleaseNonTargetedRepresentations(" + AssetComponentUtility.GetAssetId(location) + "," + AssetComponentUtility.GetAssetId(chapter) + ")");
            
            IGameControl game = ServiceLocator.GetService<IGameControl>();

            Asset[] assetsInContext = GetAssetsInContext(location, chapter).ToArray();

            // Remove all representations from the scene that are not of the current context.
            foreach (Asset asset in _representations.Keys.Where(a => !assetsInContext.Contains(a)).ToArray())
            {
                Asset a = asset;
                if (AssetComponentUtility.GetAssetId(game.CurrentCharacter) == asset.Id) continue;
                job.AddCoroutine(0, DestroyLogicRepresentationAsync(a));
            }

            return job;
        }
        
        /// <summary>
        /// Lazy iterator: an asset qualifies only if it owns a scene representation component in
        /// the pool, has a context receiver, and that receiver is in both the location's and the
        /// chapter's root context.
        /// </summary>
        private IEnumerable<Asset> GetAssetsInContext(IContextProvider location, IContextProvider chapter)
        {
            AssetPool pool = ServiceLocator.GetService<AssetPool>();

            foreach (ISceneRepresentationComponent representation in pool.GetComponents<ISceneRepresentationComponent>())
            {
                IContextReciever reciever = representation.Owner.GetComponent<IContextReciever>();
                if (reciever == null) continue;
                if (!reciever.IsInRootContext(location.RootContext)) continue;
                if (!reciever.IsInRootContext(chapter.RootContext)) continue;

                yield return representation.Owner;
            }
        }

        /// <summary>
        /// Wraps the creation coroutine without a progress callback; defaults of null mean no
        /// location id and spawn-position placement.
        /// </summary>
        public IJob CreateLogicRepresentation(Asset logicAsset, string locationContextId = null, string contextChangeTag=null)
        {
            CoroutineJob job = _jobs.CreateJob<CoroutineJob>("CreateLogicRepresentation");
            job.Operation = CreateLogicRepresentationAsync(logicAsset, locationContextId, contextChangeTag);
            return job;
        }

        private IEnumerator CreateLogicRepresentationAsync(Asset logicAsset, string locationContextId = null, string contextChangeTag = null, Action<float> progress = null)
        {
            // An asset already represented is left as is, so repeated calls are harmless once the
            // first has finished.
            if (_representations.ContainsKey(logicAsset)) yield break;
            
            ISceneRepresentationComponent representation = logicAsset.GetComponent<ISceneRepresentationComponent>();
            // Assets without a scene representation component produce nothing and no package
            // request.
            if (representation == null) yield break;

            Debug.Log("Creating LogicRepresentation for " + logicAsset.Id);


            // The label "logic_representation <id>" is repeated exactly in ReleasePackage, pairing
            // each request with its release.
            IAsyncOp packageRequest = _resources.RequestPackage(representation.PackageName,"logic_representation "+logicAsset.Id);
            if (packageRequest == null) yield break;

            // Waits frame by frame for the package, forwarding its Progress to the caller's
            // callback when one is given.
            while(packageRequest != null && !packageRequest.IsDone)
            {
                if (progress != null) progress(packageRequest.Progress);
                yield return null;
            }
            
            // The prefab is looked up by PrefabName plus ".prefab" inside the requested package.
            GameObject prefab = _resources.GetAsset<GameObject>(representation.PackageName, representation.PrefabName + ".prefab");
            if (prefab == null)
            {
                Debug.LogWarning(string.Format("The Prefab of '{0}' was not found.\nPackage: {1} Name: {2}", logicAsset.Id, representation.PackageName, representation.PrefabName));
                yield break;
            }

            GameObject instance = GameObject.Instantiate(prefab);
            // Kept alive across scene loads; it lives until DestroyLogicRepresentationAsync
            // destroys it.
            GameObject.DontDestroyOnLoad(instance);

            yield return null;

            // An identifier already on the prefab is reused, otherwise one is added; its AssetId
            // is overwritten with the asset's Id so map lookups by asset id find this object.
            SceneObjectIdentifier identifier = instance.GetComponent<SceneObjectIdentifier>();
            if (identifier == null) identifier = instance.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = logicAsset.Id;

            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(identifier);
            // Recorded only after registration in the scene object map, so a recorded entry always
            // has a map entry.
            _representations.Add(logicAsset, identifier);

            // Animation setup runs before placement; neither depends on the other's result.
            UpdateAnimations(representation, identifier);
            PlaceInScene(logicAsset, identifier, representation, contextChangeTag);
        }

        /// <summary>
        /// The dictionary entry is removed before any yield, so a concurrent create for the same
        /// asset no longer sees it as present.
        /// </summary>
        private IEnumerator DestroyLogicRepresentationAsync(Asset logicAsset)
        {
            Debug.Log("Destroying LogicRepresentation for " + logicAsset.Id);

            if (!_representations.ContainsKey(logicAsset)) yield break;
            SceneObjectIdentifier identifier = _representations[logicAsset];
            _representations.Remove(logicAsset);

            ISceneRepresentationComponent representation = logicAsset.GetComponent<ISceneRepresentationComponent>();
            if (representation == null) yield break;

            ServiceLocator.GetService<ISceneObjectMap>().RemoveItem(identifier);
            UnityEngine.Object.Destroy(identifier.gameObject);

            // Released with the same label used when the package was requested in
            // CreateLogicRepresentationAsync.
            _resources.ReleasePackage(representation.PackageName,"logic_representation "+logicAsset.Id);
            yield return null;
        }


        #region InstantiatePuzzleRepresentation

        public IJob InstantiatePuzzleRepresentation(Asset logicAsset, Transform parent)
        {
            CoroutineJob job = _jobs.CreateJob<CoroutineJob>("InstantiatePuzzle");
            job.Operation = InstantiatePuzzleRepresentationAsync(logicAsset, parent);
            return job;
        }

        /// <summary>
        /// Unlike scene representations, puzzle objects are parented to the given transform, not
        /// kept across scene loads, and get no animation setup or placement.
        /// </summary>
        private IEnumerator InstantiatePuzzleRepresentationAsync(Asset logicAsset, Transform parent)
        {
            if (_puzzleRepresentations.ContainsKey(logicAsset)) yield break;

            IPuzzleAssetComponent representation = logicAsset.GetComponent<IPuzzleAssetComponent>();
            if (representation == null) yield break;

            Debug.Log("Creating PuzzleRepresentation for " + logicAsset.Id);

            // An empty package name stops creation with a warning before any package is requested.
            if (string.IsNullOrEmpty(representation.PackageName))
            {
                Debug.LogWarning("No puzzle asset package name set for " + logicAsset.Id);
                yield break;
            }

            // A null request simply skips the wait; the prefab lookup still runs afterwards.
            IAsyncOp packageRequest = _resources.RequestPackage(representation.PackageName, "puzzle_representation " + logicAsset.Id);
            
            while (packageRequest != null && !packageRequest.IsDone) yield return null;

            GameObject prefab = string.IsNullOrEmpty(representation.PackageName) ? null : _resources.GetAsset<GameObject>(representation.PackageName, representation.PrefabName + ".prefab");
            if (prefab == null)
            {
                Debug.LogWarning(string.Format("The Prefab of '{0}' was not found.\nPackage: {1} Name: {2}", logicAsset.Id, representation.PackageName, representation.PrefabName));
                yield break;
            }

            GameObject instance = UnityEngine.Object.Instantiate(prefab, parent);
            yield return null;

            SceneObjectIdentifier identifier = instance.GetComponent<SceneObjectIdentifier>();
            if (identifier == null) identifier = instance.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = logicAsset.Id;

            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(identifier);
            // Saved state is restored only after AssetId is set and the identifier is in the map.
            identifier.Persistance.RestoreAll();
            _puzzleRepresentations.Add(logicAsset, identifier);
        }

        /// <summary>
        /// Removes the entry, unregisters the identifier, destroys the object and releases the
        /// package under the "puzzle_representation &lt;id&gt;" label used at creation.
        /// </summary>
        private IEnumerator DestroyPuzzleRepresentationAsync(Asset logicAsset)
        {
            Debug.Log("Destroying PuzzleAsset " + logicAsset.Id);

            SceneObjectIdentifier identifier;
            if (!_puzzleRepresentations.TryGetValue(logicAsset, out identifier)) yield break;

            _puzzleRepresentations.Remove(logicAsset);

            IPuzzleAssetComponent representation = logicAsset.GetComponent<IPuzzleAssetComponent>();
            if (representation == null) yield break;

            ServiceLocator.GetService<ISceneObjectMap>().RemoveItem(identifier);
            UnityEngine.Object.Destroy(identifier.gameObject);

            _resources.ReleasePackage(representation.PackageName, "puzzle_representation " + logicAsset.Id);
            yield return null;
        }

        #endregion

        #region InstantiateInventoryItem

        public IJob InstantiateInventoryItem(Asset logicAsset, Transform parent)
        {
            CoroutineJob job =_jobs.CreateJob<CoroutineJob>("CreateInventoryRepresentation");
            job.Operation = InstantiateInventoryItemAsync(logicAsset, parent);
            return job;
        }

        /// <summary>
        /// The package is requested only when it is not already loaded, with a warning, and the
        /// destroy coroutine never releases it.
        /// </summary>
        private IEnumerator InstantiateInventoryItemAsync(Asset logicAsset, Transform parent)
        {
            if (_inventoryRepresentations.ContainsKey(logicAsset)) yield break;

            IInventoryAssetComponent representation = logicAsset.GetComponent<IInventoryAssetComponent>();
            if (representation == null) yield break;

            Debug.Log("Creating InventoryItem for " + logicAsset.Id);

            if (string.IsNullOrEmpty(representation.PackageName))
            {
                    Debug.LogWarning("No inventory asset package name set for " + logicAsset.Id);
                yield break;
            }

            if (!_resources.IsPackageLoaded(representation.PackageName))
            {
                Debug.LogWarning("Trying to instantiate inventory item for " + logicAsset.Id + " while package " + representation.PackageName + " was not loaded.");

                IAsyncOp packageRequest = _resources.RequestPackage(representation.PackageName, "inventory_representation " + logicAsset.Id);

                while (packageRequest != null && !packageRequest.IsDone) yield return null;
            }

            GameObject prefab = string.IsNullOrEmpty(representation.PackageName) ? null : _resources.GetAsset<GameObject>(representation.PackageName, representation.PrefabName + ".prefab");
            if (prefab == null)
            {
                Debug.LogWarning(string.Format("The Prefab of '{0}' was not found.\nPackage: {1} Name: {2}", logicAsset.Id, representation.PackageName, representation.PrefabName));
                yield break;
            }

            GameObject instance = UnityEngine.Object.Instantiate(prefab, parent);
            yield return null;

            SceneObjectIdentifier identifier = instance.GetComponent<SceneObjectIdentifier>();
            if (identifier == null) identifier = instance.AddComponent<SceneObjectIdentifier>();
            // The suffix keeps this object's id distinct from the asset's scene representation,
            // which uses the bare id in the same map.
            identifier.AssetId = logicAsset.Id + "_inventory";
            
            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(identifier);
            identifier.Persistance.RestoreAll();

            // GetComponentsInChildren searches active objects from the instance root down,
            // registering nested identifiers so they can be found in the map.
            foreach (SceneObjectIdentifier inner in instance.GetComponentsInChildren<SceneObjectIdentifier>())
            {
                ServiceLocator.GetService<ISceneObjectMap>().InsertItem(inner);
            }

            _inventoryRepresentations.Add(logicAsset, identifier);
            // No PlaceInScene here: the object stays where Instantiate put it under the parent.
            UpdateAnimations(representation, identifier);
        }

        /// <summary>
        /// Unregisters the root identifier and every identifier found below it before destroying
        /// the object, mirroring the registration in InstantiateInventoryItemAsync.
        /// </summary>
        private IEnumerator DestroyInventoryItemAsync(Asset logicAsset)
        {
            Debug.Log("Destroying InventoryItem for " + logicAsset.Id);

            SceneObjectIdentifier identifier;
            if (!_inventoryRepresentations.TryGetValue(logicAsset, out identifier)) yield break;

            _inventoryRepresentations.Remove(logicAsset);

            IInventoryAssetComponent representation = logicAsset.GetComponent<IInventoryAssetComponent>();
            if (representation == null) yield break;

            ServiceLocator.GetService<ISceneObjectMap>().RemoveItem(identifier);

            foreach (SceneObjectIdentifier inner in identifier.GetComponentsInChildren<SceneObjectIdentifier>())
            {
                ServiceLocator.GetService<ISceneObjectMap>().RemoveItem(inner);
            }
            
            UnityEngine.Object.Destroy(identifier.gameObject);
            
            yield return null;
            
            // Unloading the package is no longer done here because it causes several problems
            // Possible reasons:
            // * Destroying a Components calls its OnDisable and cleans up some stuff
            // * Unity keeps some connections to the Player live, until it unloaded them on its own (these disable calls might produce some errors)
        }

        #endregion

        /// <summary>
        /// With the tag "savegame" the transform is set from the stored position and a quaternion
        /// built directly from the four stored components; any other tag, including null, uses a
        /// spawn position found by asset id, and when none is found the prefab's transform stays.
        /// </summary>
        private void PlaceInScene(Asset logicAsset, SceneObjectIdentifier ident, ISceneRepresentationComponent rep, string tag)
        {
            if (tag == "savegame")
            {
                float x, y, z;
                rep.GetPosition(out x, out y, out z);

                float rx, ry, rz, rw;
                rep.GetRotation(out rx, out ry, out rz, out rw);
                
                ident.transform.position = new Vector3(x, y, z);
                ident.transform.rotation = new Quaternion(rx, ry, rz, rw);
            }
            else
            {
                SpawnPosition sp = _sceneManager.FindSpawnPosition(logicAsset.Id, null);
                if (sp != null)
                {
                    sp.Apply(ident.transform);
                }
            }
        }

        /// <summary>
        /// Only objects with an Animator are touched; a missing controller is filled with the
        /// global "SimpleController", and when no AutoAnimationController exists a
        /// SimpleMecanimAnimationPlayer is added first, then the controller. The actor names are
        /// copied on every call, even when the controller already existed.
        /// </summary>
        private void UpdateAnimations(ISceneRepresentationComponent representation, SceneObjectIdentifier rep)
        {
            Animator animator = rep.gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                if (animator.runtimeAnimatorController == null)
                {
                    animator.runtimeAnimatorController = _resources.GetGlobalAsset<RuntimeAnimatorController>("SimpleController");
                }

                AutoAnimationController ac = rep.GetComponent<AutoAnimationController>();

                if(ac == null)
                {
                    rep.gameObject.AddComponent<SimpleMecanimAnimationPlayer>();
                    ac = rep.gameObject.AddComponent<AutoAnimationController>();
                }

                ac.actorNames = representation.AnimationActorNames;
            }
        }

        /// <summary>
        /// Same setup as the scene overload, taking the actor names from the inventory component.
        /// </summary>
        private void UpdateAnimations(IInventoryAssetComponent representation, SceneObjectIdentifier rep)
        {
            Animator animator = rep.gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                if (animator.runtimeAnimatorController == null)
                {
                    animator.runtimeAnimatorController = _resources.GetGlobalAsset<RuntimeAnimatorController>("SimpleController");
                }

                AutoAnimationController ac = rep.GetComponent<AutoAnimationController>();

                if (ac == null)
                {
                    rep.gameObject.AddComponent<SimpleMecanimAnimationPlayer>();
                    ac = rep.gameObject.AddComponent<AutoAnimationController>();
                }

                ac.actorNames = representation.AnimationActorNames;
            }
        }
        
        #region Destruction
       
        /// <summary>
        /// Each Destroy method wraps its coroutine in a CoroutineJob; an asset with no recorded
        /// object makes the job end right after logging.
        /// </summary>
        public IJob DestroyLogicRepresentation(Asset logicAsset)
        {
            CoroutineJob job = _jobs.CreateJob<CoroutineJob>("DestroyLogicRepresentation");
            job.Operation = DestroyLogicRepresentationAsync(logicAsset);
            return job;
        }

        public IJob DestroyInventoryItem(Asset logicAsset)
        {
            CoroutineJob job = _jobs.CreateJob<CoroutineJob>("DestroyInventoryItem");
            job.Operation = DestroyInventoryItemAsync(logicAsset);
            return job;
        }

        public IJob DestroyPuzzleRepresentation(Asset logicAsset)
        {
            CoroutineJob job = _jobs.CreateJob<CoroutineJob>("DestroyPuzzleRepresentation");
            job.Operation = DestroyPuzzleRepresentationAsync(logicAsset);
            return job;
        }
    }

    #endregion
}
