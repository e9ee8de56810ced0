/*
 * Base behaviour for quick-time-event widgets. StartStage binds a stage, resets progress state,
 * registers a debug skip action, follows input type changes, starts the actors' animations and
 * activates the object. After that, Update counts running time and pushes _progress into the
 * actors' animation each frame, and LateUpdate keeps the widget on its world anchor. FinishStage
 * reports a result to the stage view, and ClearStage unsubscribes, hides and resets. Subclasses
 * supply Type, react in UpdateInputType and drive _progress.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors;
using GalsaNia.Animations;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Views;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public abstract class AbstractQTEWidget : MonoBehaviour
    {

        /// <summary>
        /// Tells which kind of QTE a concrete widget handles.
        /// </summary>
        public abstract QTEType Type { get; }

        /// <summary>
        /// Null between stages; Update and OnAction do nothing while it is null.
        /// </summary>
        public IQTEStageComponent Stage { get; protected set; }

        protected IIngameInputManager _ingameInput
        {
            get { return ServiceLocator.GetService<IIngameInputManager>(); }
        }

        protected IInputManager _inputManager
        {
            get { return ServiceLocator.GetService<IInputManager>(); }
        }

        /// <summary>
        /// Seconds since StartStage, summed from Time.deltaTime in Update.
        /// </summary>
        protected float _timeRunning { get; private set; }
        /// <summary>
        /// Written by subclasses. It is used as the blend factor or as the normalized animation
        /// time for the stage actors.
        /// </summary>
        protected float _progress;
        /// <summary>
        /// Keeps StartProgress from sending its event more than once per stage.
        /// </summary>
        protected bool _progressStarted;
        /// <summary>
        /// Null unless the stage names a scene position that was found; LateUpdate then follows it.
        /// </summary>
        protected IAnchor _anchor;

        /// <summary>
        /// Runs on both StartStage and ClearStage, so every stage begins at zero time and progress.
        /// </summary>
        protected virtual void ClearMemberVariables()
        {
            _timeRunning = 0f;
            _progress = 0f;
            _progressStarted = false;
            _anchor = null;
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps a repeated StartStage from adding a second input
        /// type handler. UpdateInputType is called once with the current type, so prompts are right
        /// before any change message arrives.
        /// </summary>
        public virtual void StartStage(IQTEStageComponent stage)
        {
            if (Stage != null)
                Debug.LogWarning("changing stage");
            Stage = stage;
            ClearMemberVariables();
            // The matching unregister happens in FinishStage.
            _ingameInput.QTEInteraction.RegisterAction(InputAction.DebugSkip, OnAction);

            UpdateInputType(_inputManager.InputType);
            ServiceLocator.GetService<IMessageBus>().UnsubscribeAll(this);
            ServiceLocator.GetService<IMessageBus>().Subscribe<InputTypeChangedMessage>(OnInputTypeChanged);

            StartAnimation();
            Show();
        }

        private void OnInputTypeChanged(InputTypeChangedMessage obj)
        {
            UpdateInputType(obj.InputType);
        }

        protected virtual void UpdateInputType(InputType inputType) { }

        /// <summary>
        /// Looked up by alias the first time a stage needs the cutscene camera, then reused.
        /// </summary>
        SceneObjectIdentifier _cutsceneCameraActor;

        /// <summary>
        /// Yields lazily. Actors without a scene object or controller are skipped, and the cutscene
        /// camera's controller is added last when the stage asks for it.
        /// </summary>
        private IEnumerable<AutoAnimationController> GetActorAutoAnimationControllers()
        {
            foreach (var actor in Stage.Actors)
            {
                AutoAnimationController autoAnimController = GetAutoAnimationController(((AssetRef)actor).Asset);
                if (autoAnimController != null)
                    yield return autoAnimController;
            }

            if (Stage.CutsceneCameraActor)
            {
                if (_cutsceneCameraActor == null)
                    _cutsceneCameraActor = ServiceLocator.GetService<ISceneObjectMap>().GetAssetByAlias("CUTSCENE_CAMERA");
                yield return _cutsceneCameraActor.GetComponent<AutoAnimationController>();
            }
        }

        /// <summary>
        /// Returns null and logs an error when the actor has no scene representation or that object
        /// has no AutoAnimationController.
        /// </summary>
        private AutoAnimationController GetAutoAnimationController(Asset actor)
        {
            var map = ServiceLocator.GetService<ISceneObjectMap>();

            SceneObjectIdentifier soi = map.GetAssetRepresentation(actor);
            if (soi == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + actor.Id);
                return null;
            }

            AutoAnimationController animController = soi.GetComponent<AutoAnimationController>();
            if (animController == null)
            {
                Debug.LogError("Could not find AutoAnimationController for " + actor.Id);
                return null;
            }
            else
            {
                return animController;
            }
        }

        /// <summary>
        /// The anchor projects the scene object's interaction point onto the UI screen canvas. A
        /// visual state takes precedence over an animation name; only the visual state path also
        /// sets the blend factor, which is 0 right after a reset.
        /// </summary>
        public virtual void StartAnimation()
        {
            if (!string.IsNullOrEmpty(Stage.ScenePositionId))
            {
                var map = ServiceLocator.GetService<ISceneObjectMap>();

                SceneObjectIdentifier stageSoi = map.GetAssetRepresentation(Stage.ScenePositionId);
                if (stageSoi != null)
                {
                    _anchor = new WorldToScreenAnchor(UserInterfaceManager.FindUICanvas("UIScreenCanvas"), UserInterfaceManager.FindUICamera("UIScreenCamera"),
                        stageSoi.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint));
                }
                else
                {
                    Debug.LogWarning("Did not find scene identifier for " + Stage.ScenePositionId);
                }
            }

            if (!string.IsNullOrEmpty(Stage.VisualState))
            {
                foreach (AutoAnimationController autoAnimController in GetActorAutoAnimationControllers())
                {
                    autoAnimController.SetVisualState(Stage.VisualState, null, true);
                    autoAnimController.SpecialBlendFactor = _progress;
                }
            }
            else if (!string.IsNullOrEmpty(Stage.AnimationName))
            {
                foreach (AutoAnimationController autoAnimController in GetActorAutoAnimationControllers())
                {
                    autoAnimController.PlayAnimation(Stage.AnimationName, null, true);
                }
            }
        }

        /// <summary>
        /// Called every frame from Update. In animation-name mode the animator is pinned to
        /// normalized time _progress, so 0.5 holds the animation at its halfway point.
        /// </summary>
        public virtual void UpdateAnimation()
        {
            if (!string.IsNullOrEmpty(Stage.VisualState))
            {
                double curTime = -1;
                foreach (AutoAnimationController autoAnimController in GetActorAutoAnimationControllers())
                {
                    autoAnimController.SpecialBlendFactor = _progress;

                    if (curTime != -1)
                    {
                        Animator animator = autoAnimController.GetComponent<Animator>();
                        animator.SetTime(curTime);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(Stage.AnimationName))
            {
                foreach (AutoAnimationController autoAnimController in GetActorAutoAnimationControllers())
                {
                    Animator animator = autoAnimController.GetComponent<Animator>();
                    animator.ForceStateNormalizedTime(_progress);
                }
            }
        }

        /// <summary>
        /// Does not report a result; FinishStage does that. Hiding deactivates the object, which
        /// also stops Update and LateUpdate.
        /// </summary>
        public virtual void ClearStage()
        {
            ServiceLocator.GetService<IMessageBus>().UnsubscribeAll(this);
            Hide();
            Stage = null;
            ClearMemberVariables();
        }

        protected virtual void Show()
        {
            gameObject.SetActive(true);
        }

        protected virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Idempotent per stage. The first call sends "stage.StartProgress" with the owner's id,
        /// and later calls return until ClearMemberVariables resets the flag.
        /// </summary>
        protected void StartProgress()
        {
            if (_progressStarted)
                return;

            _progressStarted = true;

            // Inform all qte stage components that progress was started
            Stage.Owner.Logic.Component.SendEvent("stage.StartProgress", Stage.Owner.Id);
        }

        protected virtual void Update()
        {
            if (Stage != null)
            {
                _timeRunning += Time.deltaTime;
                UpdateAnimation();
            }
        }

        /// <summary>
        /// Runs after the Update calls, so the widget is placed from this frame's positions.
        /// </summary>
        protected virtual void LateUpdate()
        {
            UpdateAnchor();
        }

        /// <summary>
        /// The null check covers the message bus service no longer being available when the object
        /// is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            IMessageBus messageBus = ServiceLocator.GetService<IMessageBus>();
            if (messageBus != null)
                messageBus.UnsubscribeAll(this);
        }

        private void UpdateAnchor()
        {
            if (_anchor != null)
            {
                _anchor.UpdateTransform(transform);
            }
        }

        /// <summary>
        /// Stage is left set here; clearing it is done through ClearStage.
        /// </summary>
        protected virtual void FinishStage(QTEResult result)
        {
            _ingameInput.QTEInteraction.UnregisterAction(InputAction.DebugSkip, OnAction);
            ServiceLocator.GetService<IQTEStageView>().FinishQTEStage(Stage, result);
        }

        /// <summary>
        /// Only the four QTE buttons have matching actions; any other input maps to
        /// InputAction.None.
        /// </summary>
        protected InputAction QTEInputToAction(QTEInput input)
        {
            switch (input)
            {
                case QTEInput.QTEA:
                    return InputAction.QTEA;
                case QTEInput.QTEB:
                    return InputAction.QTEB;
                case QTEInput.QTEX:
                    return InputAction.QTEX;
                case QTEInput.QTEY:
                    return InputAction.QTEY;
                default:
                    return InputAction.None;
            }
        }

        protected Sprite GetSprite(InputAction action, string variantName = null)
        {
            IInputManager inputManager = ServiceLocator.GetService<IInputManager>();
            return inputManager.GetActionSpriteForCurrentInput(action, variantName);
        }

        /// <summary>
        /// Releasing DebugSkip fails the running stage and reports the input as handled. Every
        /// other input passes the incoming handled flag through unchanged.
        /// </summary>
        protected virtual bool OnAction(InputAction action, InputState state, bool handled)
        {
            if (Stage == null)
                return handled;

            if (state == InputState.Released && action == InputAction.DebugSkip)
            {
                FinishStage(QTEResult.Fail);
                return true;
            }

            return handled;
        }
    }
}
