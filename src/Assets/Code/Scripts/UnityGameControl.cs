/*
 * Extends the default game control with Unity-side scene, asset, platform and screen-fade work.
 * The save and autosave checks add refusals on top of the base answer, based on pause state, menu
 * state and the ids of current context owners. StopGame, SetCurrentContext and SetCurrentCharacter
 * take the job the base builds and attach more sub-jobs to it, so the caller gets a single
 * operation. The platform manager and menu state machine are resolved from ServiceLocator on first
 * use and cached. The fade coroutines read the inherited _currentContextChange when they run.
 */
using System;
using System.Collections;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class UnityGameControl : DefaultGameControl
    {
        private ISceneManager _sceneManager;
        private IAssetFactory _assetFactory;
        private ITimeScaleManager _timeScaleManager;
        private IPlatformManager _platform;
        private IMenuStateMachine _menuStateMachine;

        public UnityGameControl(ISceneManager sceneManager, IAssetFactory assetFactory, ITimeScaleManager timeScaleManager,
                                IMessageBus bus, IJobSystem jobs, AssetPool pool, ActionSequencePlayer sequencePlayer, IUpdateProvider updater)
            : base(bus, jobs, pool, sequencePlayer, updater)
        {
            _sceneManager = sceneManager;
            _assetFactory = assetFactory;
            _timeScaleManager = timeScaleManager;
        }

        /// <summary>
        /// Resolved on first use rather than in the constructor, so the service only has to be
        /// registered by then; if the lookup returns null, it is tried again on the next access.
        /// </summary>
        private IPlatformManager Platform
        {
            get
            {
                if (_platform == null)
                {
                    _platform = ServiceLocator.GetService<IPlatformManager>();
                }
                return _platform;
            }
        }

        private IMenuStateMachine MenuStateMachine
        {
            get
            {
                if (_menuStateMachine == null)
                {
                    _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
                }
                return _menuStateMachine;
            }
        }

        public override bool IsKioskMode()
        {
            return GameRoot.IsKioskMode();
        }


        /// <summary>
        /// Manual saving is refused when the base refuses, while the game is paused by a menu or
        /// notification, or while any current context is owned by the mirror cave location.
        /// </summary>
        public override bool MaySave
        {
            get
            {
                if (!base.MaySave)
                {
                    return false;
                }
                if (_timeScaleManager.IsPaused(PauseCause.Menu | PauseCause.Notification))
                {
                    return false;
                }

                // Do not allow saving in mirror cave.
                if (CurrentContexts.Any(context => context.Owner.Id == "loc_cave_mirror_not_destroyed"))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Autosaving adds to the base check: it is refused while the menu state machine is in, or
        /// heading to, any state whose id contains "Inventory", and in the credits or mirror cave
        /// locations.
        /// </summary>
        public override bool MayAutosave
        {
            get
            {
                if (!base.MayAutosave)
                {
                    return false;
                }
                if (_timeScaleManager.IsPaused(PauseCause.None))
                {
                    return false;
                }
                if (MenuStateMachine.NextStateId.Contains("Inventory"))
                {
                    return false;
                }
                if (MenuStateMachine.CurrentStateId.Contains("Inventory"))
                {
                    return false;
                }

                // Do not save in credits!
                if (CurrentContexts.Any(context => context.Owner.Id == "loc_credits"))
                {
                    return false;
                }

                // Do not allow saving in mirror cave.
                if (CurrentContexts.Any(context => context.Owner.Id == "loc_cave_mirror_not_destroyed"))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Creates the autosave immediately through the savegame manager instead of recording it
        /// for later.
        /// </summary>
        public override void SetAutosavePending()
        {
            var savegameManager = ServiceLocator.GetService<Code.Scripts.Application.ISavegameManager>();
            savegameManager.CreateAutosave();
        }

        public override IAsyncOp StopGame()
        {
            var job = base.StopGame() as Job;

            // These clean-up steps join the base stop job, so the scene object map, created assets
            // and scene manager are cleared as part of that job and not at once.
            job.AddMainTask(0x95U, () => ServiceLocator.GetService<ISceneObjectMap>().Clear());
            job.AddSubJob(0x96U, _assetFactory.Clear());
            job.AddSubJob(0x9bU, _sceneManager.Clear());

            // Rich presence switches to the menu as soon as StopGame is called, before the
            // returned job has run.
            Platform.User.SetRichPresence("menu");

            return job;
        }

        public override IAsyncOp SetCurrentContext(IContextProvider context, string tag = "")
        {
            // The scene change is wrapped between a 0.25 second fade to black and a 0.25 second
            // fade back to clear, all added as sub-jobs of the base context job.
            var job = (Job)base.SetCurrentContext(context, tag);

            var fadeToBlackJob = _jobs.CreateJob<CoroutineJob>("FadeToBlack");
            fadeToBlackJob.Operation = FadeToBlack(0.25f);
            job.AddSubJob(1, fadeToBlackJob);

            IJob sceneChangeJob = _sceneManager.SetActiveContext(context, tag);
            // The scene manager may return no job; in that case no scene sub-job is added and no
            // progress provider is set.
            if (sceneChangeJob != null)
            {
                job.AddSubJob(150U, sceneChangeJob);
                job.SetProgressProvider(() => sceneChangeJob.Progress);
            }

            var fadeToClearJob = _jobs.CreateJob<CoroutineJob>("FadeToClear");
            fadeToClearJob.Operation = FadeToClear(0.25f);
            job.AddSubJob(299, fadeToClearJob);

            // Rich presence follows chapter asset ids by prefix. For example, "chp_c03_intro"
            // gives "chapter_3", both "chp_c01" and "chp_01" give "chapter_1", and unmatched ids
            // leave it unchanged. Any exception here is swallowed so the context job is still
            // returned.
            try
            {
                if (context.Layer == "chapter")
                {
                    string assetId = context.GetAssetId();
                    if (assetId.StartsWith("chp_c01") || assetId.StartsWith("chp_01"))
                    {
                        Platform.User.SetRichPresence("chapter_1");
                    }
                    else if (assetId.StartsWith("chp_c02"))
                    {
                        Platform.User.SetRichPresence("chapter_2");
                    }
                    else if (assetId.StartsWith("chp_c03"))
                    {
                        Platform.User.SetRichPresence("chapter_3");
                    }
                    else if (assetId.StartsWith("chp_c04"))
                    {
                        Platform.User.SetRichPresence("chapter_4");
                    }
                    else if (assetId.StartsWith("chp_c05"))
                    {
                        Platform.User.SetRichPresence("chapter_5");
                    }
                }
            }
            catch (Exception)
            {
            }

            return job;
        }

        public override void Interact(string mode, IInteractionComponent component)
        {
            // The statistic is set before the base interaction runs, on every interaction whatever
            // its mode.
            Platform.Statistics.SetStat("UsedItem", 1);
            base.Interact(mode, component);
        }

        public override IAsyncOp SetCurrentCharacter(IContextReciever reciever, string tag, bool rebuild = false)
        {
            var job = (Job)base.SetCurrentCharacter(reciever, tag, rebuild);

            // With rebuild set, the owner's existing logic representation is destroyed before a
            // new one is created with the given tag.
            if (rebuild)
            {
                job.AddSubJob(0x7BU, _assetFactory.DestroyLogicRepresentation(reciever.Owner));
            }

            job.AddSubJob(0x7CU, _assetFactory.CreateLogicRepresentation(reciever.Owner, null, tag));

            return job;
        }

        public override void RebuildPrefab(ISceneRepresentationComponent representation)
        {
            base.RebuildPrefab(representation);

            // The rebuild can only be queued into a context change that exists and has not
            // started. Otherwise an error is logged and only the base rebuild happens.
            if (_currentContextChange == null)
            {
                Debug.LogErrorFormat("Unable to update prefab of '{0}' there is no context change!", representation.GetAssetId());
                return;
            }
            if (_currentContextChange.IsRunning)
            {
                Debug.LogErrorFormat("Unable to update prefab of '{0}' context change has already started!", representation.GetAssetId());
                return;
            }

            _currentContextChange.AddSubJob(0x7DU, _assetFactory.DestroyLogicRepresentation(representation.Owner));
            _currentContextChange.AddSubJob(0x7EU, _assetFactory.CreateLogicRepresentation(representation.Owner, null, string.Empty));
        }

        /// <summary>
        /// Walks the parent chain recursively. It returns true if any ancestor component is parent,
        /// and false when parent is null or the chain ends. For example, child → A → parent returns
        /// true on the second step.
        /// </summary>
        private bool IsChildContextOf(IContextProvider child, IContextProvider parent)
        {
            if (parent == null)
            {
                return false;
            }
            if (child.Parent != null && child.Parent.Component != null)
            {
                if (child.Parent.Component == parent)
                {
                    return true;
                }
                return IsChildContextOf(child.Parent.Component, parent);
            }
            return false;
        }

        /// <summary>
        /// Starts the fader, then waits one frame at a time until its callback fires, ignoring the
        /// callback's result. Sound effects are faded alongside only for a main context change.
        /// </summary>
        private IEnumerator FadeToBlack(float duration)
        {
            bool done = false;
            ServiceLocator.GetService<IScreenFader>().FadeToColor(Color.black, duration, true, delegate(bool result)
            {
                done = true;
            });
            if (_currentContextChange.IsMainContextChange)
            {
                ServiceLocator.GetService<ISoundManager>().FadeSfx(duration, false);
            }

            while (!done)
            {
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// Mirrors FadeToBlack, but passes true to FadeSfx where the fade to black passes false.
        /// </summary>
        private IEnumerator FadeToClear(float duration)
        {
            bool done = false;
            ServiceLocator.GetService<IScreenFader>().FadeToClear(duration, true, delegate(bool result)
            {
                done = true;
            });
            if (_currentContextChange.IsMainContextChange)
            {
                ServiceLocator.GetService<ISoundManager>().FadeSfx(duration, true);
            }

            while (!done)
            {
                yield return null;
            }
            yield break;
        }

        /// <summary>
        /// A null or empty cause blocks mobility and starts the "GameOver" menu transition.
        /// "EndGCDemo" does the same with its own transition, but only in kiosk mode, and otherwise
        /// does nothing. Any other cause only logs an error.
        /// </summary>
        public override void GameOver(string cause = null)
        {
            if (string.IsNullOrEmpty(cause))
            {
                BlockInteraction(BlockOperations.Mobility);
                ServiceLocator.GetService<IMenuStateMachine>().StartTransition("GameOver");
            }
            else if (cause == "EndGCDemo")
            {
                if (GameRoot.IsKioskMode())
                {
                    BlockInteraction(BlockOperations.Mobility);
                    ServiceLocator.GetService<IMenuStateMachine>().StartTransition("EndGCDemo");
                }
            }
            else
            {
                Debug.LogError("GameOver(" + cause + ") not implemented.");
            }
        }
    }
}
