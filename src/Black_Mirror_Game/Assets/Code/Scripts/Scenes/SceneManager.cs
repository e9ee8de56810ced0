/*
 * Runs scene changes as jobs. SetActiveContext merges requested contexts into a targeted
 * collection and, once per change, builds a UnityJob that registers coroutines keyed 150 to 900.
 * These coroutines raise loading priority, unload the old scene and packages, request packages and
 * the base scene package, release leftovers, load the light, base and chapter scenes, prepare
 * dynamic objects, rebuild the scene object map and refresh animations. Loaded and targeted
 * context/package state are shared by every step, and most heavy steps run only when
 * IsMainSceneChangeRequired is true. When the job completes, CompleteSceneChange promotes the
 * targeted state to loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using System.Linq.Expressions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes
{
	public class SceneManager : ISceneManager
	{
		#region Constants
		/// <summary>
		/// Context layer whose main id is used as the base scene name and as the scene package
		/// name.
		/// </summary>
		private const string MAIN_CONTEXT_LAYER = "location";
		#endregion

		#region Attributes
		private IJobSystem _jobSystem;
		private IResourcePackageManager _resourceManager;
		private IContextResourceMapping _resourceMapping;
		/// <summary>
		/// Job for the pending change; null means the next SetActiveContext call builds a fresh
		/// job, and CompleteSceneChange resets it.
		/// </summary>
		private UnityJob _currentJob;
		/// <summary>
		/// First non-empty tag given during a change, passed on to the asset factory.
		/// </summary>
		private string _currentChangeTag = null;
		/// <summary>
		/// Base scene whose scene package was last requested; Unload releases it once the location
		/// differs.
		/// </summary>
		private string _loadedScenePackage = null;

		/// <summary>
		/// State after the last completed change; comparisons against the targeted set decide which
		/// steps run.
		/// </summary>
		private ContextCollection _loadedContexts = new ContextCollection();
		/// <summary>
		/// Contexts requested for the pending change; it starts as a copy of the loaded set, so
		/// requests only overlay changes.
		/// </summary>
		private ContextCollection _targetedContexts = new ContextCollection();

		/// <summary>
		/// Packages kept by the last completed change; the targeted list is refilled by
		/// RequestPackages for each change.
		/// </summary>
		private List<string> _loadedPackages = new List<string>();
		private List<string> _targetedPackages = new List<string>();
		#endregion

		#region Constructors
		public SceneManager(IJobSystem jobs, IResourcePackageManager resourceManager, IContextResourceMapping resourceMapping)
		{
			_jobSystem = jobs;
			_resourceManager = resourceManager;
			_resourceMapping = resourceMapping;
		}
		#endregion

		#region Public Properties
        /// <summary>
        /// True when the chapter or light context differs, or when the location layer's main id
        /// differs. SetActiveContext refuses changes while the job runs, so this value stays stable
        /// across the job's steps.
        /// </summary>
        private bool IsMainSceneChangeRequired
        {
            get
            {
                // when chapter or light changes, a full scene change is required
                if (!_targetedContexts.Compare("chapter", _loadedContexts)) { return true; }
                if (!_targetedContexts.Compare("light", _loadedContexts)) { return true; }
                
                // when the location doesn't change, no changes of the main scene are needed.
                return (_targetedContexts.GetMainContextId(MAIN_CONTEXT_LAYER) != _loadedContexts.GetMainContextId(MAIN_CONTEXT_LAYER));
            }
        }
		#endregion

		#region Public Methods
		/// <summary>
		/// Scans the loaded SpawnPosition objects and returns the first whose AllowedIds contains
		/// id and that the optional selector accepts, or null if none match. With several matches,
		/// the one returned depends on FindObjectsOfType's order.
		/// </summary>
		public SpawnPosition FindSpawnPosition (string id, Func<SpawnPosition, bool> selector = null)
		{
			SpawnPosition[] positions = UnityEngine.Object.FindObjectsOfType<SpawnPosition> ();
			
			for (int i = 0; i < (positions).Length; ++i) 
			{
				if (positions [i].AllowedIds.Contains (id)) 
				{
					if (selector == null || selector (positions [i])) 	//found the position
					{
						return positions [i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Separate job from SetActiveContext; it swaps in the "empty" scene but leaves packages
		/// and the targeted contexts untouched.
		/// </summary>
		public IJob Clear()
		{
			UnityJob job = _jobSystem.CreateJob<UnityJob>("clear_scene");
			job.AddCoroutine(100, ClearAsync());
			return job;
		}

		IEnumerator ClearAsync()
		{
			AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("empty", LoadSceneMode.Single);
			while (!op.isDone)
			{
				yield return null;
			}
			// Clearing the loaded contexts makes the next change compare against an empty set.
			_loadedContexts.Clear();
		}

		/// <summary>
		/// Several calls before the job starts stack their contexts into one change and all return
		/// the same job. Calling again while it runs throws.
		/// </summary>
		public IJob SetActiveContext(IContextProvider context, string tag)
		{
            // Steps are registered only when a new change begins; later calls just add contexts to
            // it.
            if (_currentJob == null)
            {
                _currentChangeTag = null;
                _currentJob = _jobSystem.CreateJob<UnityJob>("load_scene");

                _currentJob.AddCoroutine(150, SetHighSpeedLoading(true));
                
                _currentJob.AddCoroutine(190, Unload());

                // Overall progress is split into 0–0.6 for packages, 0.6–0.8 for scenes and 0.8–1
                // for dynamic objects. For example, RequestPackages at 0.5 reports 0.3, and
                // LoadScenes at 0.5 reports 0.7.
                _currentJob.AddCoroutine(200, RequestPackages( (float p) => _currentJob.SetProgress(p*0.6f) ));

                _currentJob.AddCoroutine(250, ReleasePackages());
                
                _currentJob.AddCoroutine(300, LoadScenes( (float p) => _currentJob.SetProgress(0.6f + p*0.2f) ));
                
                _currentJob.AddCoroutine(400, EnsureDynamicSceneObjects( (float p) => _currentJob.SetProgress(0.8f + p*0.2f)  ) );
                
                _currentJob.AddCoroutine(600, IdentifySceneObjects());
                _currentJob.AddCoroutine(700, UpdateAnimations());

                _currentJob.AddCoroutine(900, SetHighSpeedLoading(false));

                _currentJob.OnComplete += () =>
                {
                    CompleteSceneChange();
                };
            }

			if (_currentJob.IsRunning)
			{
				throw new Exception("Scene Change is already running!");
			}
		    _targetedContexts.AddContext(context);
			// Only the first non-empty tag of a change is kept; later tags are ignored.
			if (string.IsNullOrEmpty(_currentChangeTag) && !string.IsNullOrEmpty(tag)) _currentChangeTag = tag;

            // The loading indicator is published only on console platforms and only for full scene
            // changes.
            if (IsMainSceneChangeRequired && UnityEngine.Application.isConsolePlatform)
            {
                ServiceLocator.GetService<IMessageBus>().Publish(new GameCoreLib.Messages.ShowLoadingIndicatorMessage(_currentJob, this));
            }

            return _currentJob;
		}

        /// <summary>
        /// The targeted set becomes the loaded set, and the new targeted set is a copy, so the next
        /// request builds on the current state. Targeted packages are emptied because
        /// RequestPackages appends to them. Nulling the job lets the next call start a new change.
        /// </summary>
        private void CompleteSceneChange()
	    {
            _loadedContexts = _targetedContexts;
            _targetedContexts = _loadedContexts.Copy();

            _loadedPackages = _targetedPackages;
            _targetedPackages = new List<string>();

            _currentJob = null;
	    }

        /// <summary>
        /// Does nothing unless the main scene changes, and is skipped on Xbox One. It waits a frame
        /// before and after applying the settings. The upload time slice is 33 ms while loading and
        /// 2 ms otherwise.
        /// </summary>
        private IEnumerator SetHighSpeedLoading(bool enabled)
		{
		    if (!IsMainSceneChangeRequired) yield break;
		    
			if (UnityEngine.Application.platform == RuntimePlatform.XboxOne)
			{
				yield break;
			}
			yield return null;
			if (enabled)
			{
				UnityEngine.Application.backgroundLoadingPriority = ThreadPriority.High;
				QualitySettings.asyncUploadTimeSlice = 33;
			}
			else
			{
				UnityEngine.Application.backgroundLoadingPriority = ThreadPriority.Normal;
				QualitySettings.asyncUploadTimeSlice = 2;
			}
			
			yield return null;
		}

        private IEnumerator RequestPackages (Action<float> progress)
        {
            // AddRange appends to the list, which relies on CompleteSceneChange having emptied it
            // after the previous change.
            _targetedPackages.AddRange (_resourceMapping.GetRequiredPackagesForContextIds(_targetedContexts.ContextIds.ToArray())); 
            Debug.Log("Targeted Packages:\n" + string.Join("\n * ", _targetedPackages.ToArray()));
            // Only packages not kept by the previous change are requested.
            string[] packages = _targetedPackages.Except(_loadedPackages).ToArray();

            // Splits progress into equal segments, with the last reserved for the scene package.
            // For 3 new packages, segment is 0.25: package 1 reports 0.25–0.5 and the scene
            // package 0.75–1. With no packages, segment is 1 and the scene package covers 0–1.
            float segment = 1f / (packages.Length + 1);

		    for (int i = 0; i < packages.Length; ++i)
		    {
                string package = packages[i];
                Debug.Log("loading package '" + package + "' ... ");
                IAsyncOp op = _resourceManager.RequestPackage(package, "active_scene");
                // A null operation counts as already finished.
                while (op != null && !op.IsDone)
                {
                    progress(Mathf.Lerp(segment * i, segment * (i+1), op.Progress));
                    yield return null;
                }
                Debug.Log("... done!");
            }

            string baseSceneName = _targetedContexts.GetMainContextId(MAIN_CONTEXT_LAYER);
            Debug.Log("loading scene packages for '" + baseSceneName + "' ...");
            // The scene package for the location is requested on every change, even when the
            // location is unchanged.
            IAsyncOp sceneOp = _resourceManager.RequestScene(baseSceneName, "active_scene");
            while (sceneOp != null && !sceneOp.IsDone)
            {
                progress(Mathf.Lerp(1f - segment, 1f, sceneOp.Progress));
                yield return null;
            }
            _loadedScenePackage = baseSceneName;
            Debug.Log("... done");
        }

        /// <summary>
        /// Only for full scene changes. The camera is disabled and the "empty" scene loaded in
        /// single mode, replacing every open scene before anything is released. Unused packages and
        /// the old scene package are then freed, the camera is re-enabled, and unreferenced assets
        /// are unloaded.
        /// </summary>
        private IEnumerator Unload()
        {
            if (IsMainSceneChangeRequired)
            {
                Debug.Log("disable camera ...");
                ICameraManager camMgr = ServiceLocator.GetService<ICameraManager>();
                CameraDirector director = camMgr.CurrentDirector;
                if (director != null)
                {
                    director.Camera.enabled = false;
                }
                Debug.Log("... done");

                Debug.Log("loading empty scene ...");
                AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("empty");
                while (!op.isDone)
                {
                    yield return null;
                }
                Debug.Log("... done");

                Debug.Log("Deactivating AACs ...");
                // Clears configs on controllers that are still found after the empty scene has
                // loaded.
                foreach (AutoAnimationController anim in GameObject.FindObjectsOfType<AutoAnimationController>())
                {
                    anim.ClearConfigs();
                }
                Debug.Log("... done");

                // Asset representations are released only when a chapter context is targeted, as
                // both the location and chapter contexts are passed.
                if (_targetedContexts.ContainsKey("chapter"))
                {
                    Debug.Log("releasing unused AssetRepresentations ...");
                    IAssetFactory factory = ServiceLocator.GetService<IAssetFactory>();
                    IJob job = factory.ReleaseNonTargetedRepresentations(_targetedContexts[MAIN_CONTEXT_LAYER], _targetedContexts["chapter"]);
                    while (!job.IsDone)
                    {
                        yield return null;
                    }
                    Debug.Log("... released");
                }

                IEnumerable<string> required = _resourceMapping.GetRequiredPackagesForContextIds(_targetedContexts.ContextIds.ToArray());
                // Required packages are computed from the targeted contexts here, because
                // _targetedPackages is filled only later by RequestPackages.
                foreach (string package in _loadedPackages.Except(required))
                {
                    Debug.Log("releasing package '" + package + "' ...");
                    _resourceManager.ReleasePackage(package, "active_scene");
                    Debug.Log("... released.");
                    yield return null;
                }

                string baseSceneName = _targetedContexts.GetMainContextId(MAIN_CONTEXT_LAYER);
                // When the location stays the same, its scene package is kept.
                if (!string.IsNullOrEmpty(_loadedScenePackage) && _loadedScenePackage != baseSceneName)
                {
                    Debug.Log("releasing scene package '" + _loadedScenePackage + "' ...");
                    _resourceManager.ReleaseScene(_loadedScenePackage, "active_scene");
                    Debug.Log("... released");
                }

                // The camera is re-enabled only if the same director is still current and its
                // camera still exists after the scene swap.
                if (director != null && camMgr.CurrentDirector == director && director.Camera != null)
                {
                    Debug.Log("reactivate camera ...");
                    director.Camera.enabled = true;
                    yield return null;
                    Debug.Log("... done");
                }

                Debug.Log("cleaning up ...");
                AsyncOperation unusedOp = Resources.UnloadUnusedAssets();
                while (!unusedOp.isDone)
                {
                    yield return null;
                }
                Debug.Log("... done");
            }
        }

	    /// <summary>
	    /// Runs on every change, full or not, and releases packages from the last change that
	    /// RequestPackages did not list as targeted.
	    /// </summary>
	    private IEnumerator ReleasePackages()
	    {
	        foreach (string name in _loadedPackages.Except(_targetedPackages))
	        {
                Debug.Log("releasing package '" + name + "'");
                _resourceManager.ReleasePackage(name, "active_scene");
	        }

            yield break;
	    }

	    /// <summary>
	    /// Additional scenes are named base + "_" + postfix. A light scene, if it exists, loads in
	    /// single mode and the base scene loads additively. Otherwise the base scene itself loads
	    /// in single mode. Progress is 0–0.25 for light, 0.25–0.8 for base and 0.8–1 for chapter.
	    /// </summary>
	    IEnumerator LoadScenes(Action<float> progress)
	    {
            Debug.LogFormat("Scene Change.\nTargeted: {0}\nActual: {1}", string.Join(",", _targetedContexts.ContextIds.ToArray()), string.Join(",", _loadedContexts.ContextIds.ToArray()));
            string baseSceneName = _targetedContexts.GetMainContextId(MAIN_CONTEXT_LAYER);

            if (IsMainSceneChangeRequired)
		    {
				bool lightLoaded = false;

                // For base "a" and a light postfix "b", the scene looked up is "a_b".
                string lightSceneName = GetAdditionalSceneName(baseSceneName, _targetedContexts["light"]);
                //load light setup
                if (SceneExists(lightSceneName))
                {
                    Debug.Log("loading LIGHT scene '" + lightSceneName + "' ...");
                    AsyncOperation lOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(lightSceneName, LoadSceneMode.Single);

                    while (!lOp.isDone)
                    {
                        progress(Mathf.Lerp(0.0f, 0.25f, lOp.progress));
                        yield return null;
                    }
                    Debug.Log("... done");

                    Debug.Log("waiting one frame ...");
                    // Waits one frame after the light scene before the base scene load starts.
                    yield return null;

                    lightLoaded = true;
                }

                Debug.Log("loading BASE scene '" + baseSceneName + "' ...");

			    AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(baseSceneName, lightLoaded ? LoadSceneMode.Additive : LoadSceneMode.Single);
                while (!op.isDone)
                {
				    progress(Mathf.Lerp(0.25f, 0.8f, op.progress));
				    yield return null;
			    }
                Debug.Log("... done");
					
                if (_targetedContexts.ContainsKey("chapter"))
                {

                    string chapterSceneName = GetAdditionalSceneName(baseSceneName, _targetedContexts["chapter"]);
                    // The chapter scene loads additively, and only when it exists and is not
                    // already open.
                    if (SceneExists(chapterSceneName) && !IsSceneLoaded(chapterSceneName))
                    {
                        Debug.Log("loading CHAPTER scene '" + chapterSceneName + "' ...");
                        AsyncOperation logicOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(chapterSceneName, LoadSceneMode.Additive);

                        while (!logicOp.isDone)
                        {
                            progress(Mathf.Lerp(0.8f, 1f, logicOp.progress));
                            yield return null;
                        }
                        Debug.Log("... done");
                    }
                }

                // Looks for a LightmapHack only after all scenes are loaded and activates the
                // first one found.
                LightmapHack lightmapHack = GameObject.FindObjectOfType<LightmapHack>();
                if (lightmapHack != null)
                {
                    Debug.Log("Hacking the lightmap!");
                    lightmapHack.Activate();
                }

                
                yield return null;
            }
        }

        /// <summary>
        /// Runs on every change, but only when a chapter context is targeted. The asset factory
        /// receives the location and chapter contexts plus the change tag, and its progress is
        /// forwarded directly.
        /// </summary>
        private IEnumerator EnsureDynamicSceneObjects(Action<float> progress)
	    {	        
            //Chapter logic might need something before
		    if (!_targetedContexts.ContainsKey("chapter")) yield break;

		    Debug.Log("EnsureDynamicSceneObjects() ...");
		    IAssetFactory factory = ServiceLocator.GetService<IAssetFactory>();
            IJob op = factory.SetTargetedContext(_targetedContexts[MAIN_CONTEXT_LAYER], _targetedContexts["chapter"], _currentChangeTag);
		    
			while (op != null && !op.IsDone)
		    {
		        progress(op.Progress);
		        yield return null;
		    }
			Debug.Log("... done");
		}

		/// <summary>
		/// Rebuilds the scene object map on every change, after dynamic objects exist, and waits
		/// until the rebuild job finishes.
		/// </summary>
		private IEnumerator IdentifySceneObjects ()
        {
            Debug.Log ("IdentifySceneObjects() ... ");
            ISceneObjectMap map = ServiceLocator.GetService<ISceneObjectMap> ();
            IJob op = map.Rebuild ();

            while (op != null && !op.IsDone) 
            {
                yield return null;
            }
            Debug.Log ("... done");
        }
			
        /// <summary>
        /// Only for full scene changes. It resets each controller's configs, then fills them from
        /// every targeted package, keeping only configs for the controller's space-separated actor
        /// names. A linked logic asset with a scene representation adds configs from its own
        /// package and sets the visual state.
        /// </summary>
        private IEnumerator UpdateAnimations() 
        {
            if (!IsMainSceneChangeRequired) yield break;

            //all animations with actornames
            AutoAnimationController[] animations = GameObject.FindObjectsOfType<AutoAnimationController> ();
            foreach (AutoAnimationController anim in animations) 
            {                
                if (anim == null) continue;

                // A null actor list becomes empty, so no config matches that controller.
                string[] actors = anim.actorNames == null ? new string[0] : anim.actorNames.Split (' ');
                
				anim.ClearConfigs();

                foreach (string package in _targetedPackages)
                {
                    anim.AddConfigs(_resourceManager.GetAssets<AutoAnimationConfig>(package, conf => actors.Contains(conf.Actor)));
                }
                
				SceneObjectIdentifier identifier = anim.GetComponent<SceneObjectIdentifier> ();

				if (identifier != null && identifier.LogicAsset != null && identifier.LogicAsset.HasComponent<ISceneRepresentationComponent>()) 
                {
					ISceneRepresentationComponent component = identifier.LogicAsset.GetComponent<ISceneRepresentationComponent> ();

                    if (!string.IsNullOrEmpty(component.PackageName))
                    {
                        if (!_resourceManager.IsPackageLoaded(component.PackageName))
                        {
                            Debug.LogWarningFormat("SceneRepresentation for Asset '{0}' is using package '{1}'. This package has not been loaded yet!", identifier.AssetId, component.PackageName);
                            // When the representation's package is not loaded, the warning is
                            // logged and the visual state is also left unset.
                            continue;
                        }
                    
					    anim.AddConfigs(_resourceManager.GetAssets<AutoAnimationConfig>(component.PackageName, conf => actors.Contains(conf.Actor)));
                    }
					anim.SetVisualState (component.VisualState);
				}
            }
            yield break;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// GetSceneByName returns an invalid scene for unknown names, hence the validity check.
        /// </summary>
        private bool IsSceneLoaded (string name)
        {
            Scene s = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
            return (s.IsValid() && s.isLoaded);
        }

		private bool SceneExists (string name)
        {
            return _resourceManager.SceneExists(name);
		}

        /// <summary>
        /// Makes the named scene active only if it is valid and loaded; otherwise it logs its state
        /// instead.
        /// </summary>
        private void SetMainScene (string name) 
	    {
            Scene s = UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
            
            if (s.IsValid() && s.isLoaded) 
		    {
                UnityEngine.SceneManagement.SceneManager.SetActiveScene(s);
            } 
            else 
		    {
				Debug.LogError(string.Format("unable to set active scene to {0}. IsValid: {1}; IsLoaded: {2}", name, s.IsValid(), s.isLoaded));
            }
        }

        /// <summary>
        /// Uses the additional context's AdditionalResourcePostfix, so a null context would throw
        /// here.
        /// </summary>
        private string GetAdditionalSceneName(string baseName, IContextProvider additionalContext)
        {
            return baseName + "_" + additionalContext.AdditionalResourcePostfix;
        }
        #endregion

	}
}
