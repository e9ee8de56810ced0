/*
 * Drives the in-game interaction UI. It builds an IngamePickingView over the in-game interaction
 * input, updates it every tick and re-anchors it in LateUpdate. Input aimed at the currently
 * focused pick becomes game interactions: instant ones fire on key down in OnIngameInteraction,
 * and timed ones fire in Update once the hold time exceeds the interaction's duration. Message-bus
 * handlers add or remove a UICancel footer entry and button for leaving a closeup context. The
 * view uses the managed in-game interaction instead of its own input layer, and outside kiosk mode
 * it registers debug actions that tune and display BaseMovementController.SlideAngle.
 */
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class IngameViewModel : InputLayerViewModel
    {
        public InteractionList InteractionList;
        public Transform InteractionPointParent;
        public GameObject InteractionPointPrefab;
        private IPickingControl _picking;
        private IGameControl _gameControl;
        private IngamePickingView _pickingView;
        private IIngameInputManager _ingameInput;
        /// <summary>
        /// True between OnShowFinished and OnHideStarted; while false, OnIngameInteraction passes
        /// input through untouched.
        /// </summary>
        private bool _active;
        public Button LeaveCloseupButton;
        /// <summary>
        /// Toggled by DebugPos1; OnGUI draws the slide-angle label only while this is set.
        /// </summary>
        private bool ShowSlideAngle;

        public IngameViewModel()
        {
        }

        /// <summary>
        /// Services are fetched before base.Initialize and the bus subscriptions are made after it;
        /// the leave button starts hidden until a context change allows leaving.
        /// </summary>
        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _ingameInput = ServiceLocator.Instance.GetService<IIngameInputManager>();
            _picking = ServiceLocator.GetService<IPickingControl>();
            _gameControl = ServiceLocator.GetService<IGameControl>();
            LeaveCloseupButton.gameObject.SetActive(false);

            base.Initialize(interfaceManager);

            _bus.Subscribe<CurrentContextChangedMessage>(OnContextChanged, null);
            _bus.Subscribe<ContextChangeRequestedMessage>(OnContextChangeRequested, null);
            _bus.Subscribe<InteractionBlockChangedMessage>(OnInteractionBlockChanged, null);
        }

        public override IEnumerator InitializeAsync()
        {
            // The picking view is built first and registered for per-frame updates, and only then
            // does the base coroutine wait for the footer service and register actions;
            // OnIngameInteraction is handed in as the handler for interaction input.
            _pickingView = new IngamePickingView(_ingameInput.IngameInteraction, this.OnIngameInteraction);
            _pickingView.InteractionPointParent = InteractionPointParent;
            _pickingView.InteractionPointPrefab = InteractionPointPrefab;
            _pickingView.InteractionList = InteractionList;
            ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(UpdatePickingView, UpdateType.Update);
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.InitializeAsync());
        }

        public void UpdatePickingView(float deltaTime)
        {
            _pickingView.Update(deltaTime);
        }

        public void LateUpdate()
        {
            // The picking view exists only after InitializeAsync has run, so anchor updates are
            // skipped before that.
            if (_pickingView == null)
                return;
            _pickingView.UpdateAnchors();
        }
        
        public override void OnShowFinished()
        {
            // Set before the base call here and cleared after it in OnHideStarted, so the picking
            // view is unblocked only while the view is shown.
            _active = true;
            _pickingView.Blocked = false;
            base.OnShowFinished();
        }

        public override void OnHideStarted()
        {
            base.OnHideStarted();
            _active = false;
            _pickingView.Blocked = true;
        }

        protected override void CreateInputLayer()
        {
            // With a null layer, the base Push and Pop on show and hide are skipped.
            InputLayer = null;  //  no input layer, using managed interaction
        }

        protected override void RegisterActions()
        {
            // The base RegisterActions is not called on either path, so default navigation is not
            // registered; in kiosk mode the debug actions are skipped as well.
            if (_gameControl.IsKioskMode()) {
                //  no debug stuff
                return;
            }
            _ingameInput.IngameInteraction.RegisterAction(InputAction.DebugIncrease, this.OnAction);
            _ingameInput.IngameInteraction.RegisterAction(InputAction.DebugDecrease, this.OnAction);
            _ingameInput.IngameInteraction.RegisterAction(InputAction.DebugPos1, this.OnAction);
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            LeaveCloseupButton.GetComponentInChildren<Text>(true).text = Localize("ui_ingame_leavecloseup", "Leave");
        }

        private void OnContextChangeRequested(ContextChangeRequestedMessage obj)
        {
            // A request toward the location layer removes the leave entry ahead of the change;
            // OnContextChanged adds it back if the new context still allows leaving.
            if (obj.Layer == "location") {
                if (_ingameInput.IngameInteraction.HasFooterElement(InputAction.UICancel, "ui_ingame_leavecloseup")) {
                    _ingameInput.IngameInteraction.UnregisterAction(InputAction.UICancel, OnAction, LeaveCloseupButton);
                    _ingameInput.IngameInteraction.RemoveFooterElement(InputAction.UICancel, "ui_ingame_leavecloseup");
                    LeaveCloseupButton.gameObject.SetActive(false);
                }
            }
        }

        private void OnContextChanged(CurrentContextChangedMessage obj)
        {
            // Leaving is offered only for a location context whose parent the game may transition
            // to; for example, a location with no parent gives false and removes the entry. The
            // HasFooterElement checks stop the registration and footer entry from being added
            // twice or removed when absent.
            bool allowClose = obj.NewContext.Layer == "location" && obj.NewContext.Parent != null && _gameControl.MayTransitionToContext(obj.NewContext.Parent.Component);
            if (!allowClose && _ingameInput.IngameInteraction.HasFooterElement(InputAction.UICancel, "ui_ingame_leavecloseup")) {
                _ingameInput.IngameInteraction.UnregisterAction(InputAction.UICancel, OnAction, LeaveCloseupButton);
                _ingameInput.IngameInteraction.RemoveFooterElement(InputAction.UICancel, "ui_ingame_leavecloseup");
                LeaveCloseupButton.gameObject.SetActive(false);
            } else if (allowClose && !_ingameInput.IngameInteraction.HasFooterElement(InputAction.UICancel, "ui_ingame_leavecloseup")) {
                _ingameInput.IngameInteraction.RegisterAction(InputAction.UICancel, OnAction, LeaveCloseupButton);
                _ingameInput.IngameInteraction.AddFooterElement(InputAction.UICancel, "ui_ingame_leavecloseup", "Leave");
                LeaveCloseupButton.gameObject.SetActive(true);
            }
        }

        private void OnInteractionBlockChanged(InteractionBlockChangedMessage obj)
        {
            // Only the button's text is enabled or disabled, depending on whether movement is
            // allowed; the button's active state is left to the context handlers.
            LeaveCloseupButton.GetComponentInChildren<Text>(true).enabled = obj.MayInteract(BlockOperations.Movement);
        }

        private bool OnIngameInteraction(InputAction action, InputState state, bool handled)
        {
            // When inactive or nothing is focused, the incoming handled flag is returned unchanged
            // so other handlers still see the input.
            if (!_active)
                return handled;
            if (_picking.CurrentPickingProvider == null || _picking.CurrentPickingProvider.Focus == null)
                return handled;
            var interactionComponent = _picking.CurrentPickingProvider.Focus.LogicAsset.GetComponent<IInteractionComponent>();
            foreach (InteractionListElement element in InteractionList.Elements)
            {
                // Several list elements may share one action, and each matching element is
                // checked.
                if (element.Action != action)
                    continue;
                var interaction = element.Command;
                var duration = interactionComponent.GetInteractionDuration(interaction);

                // Only zero-duration interactions fire here, on key down; timed ones are left to
                // Update.
                if (state == InputState.Down && duration == 0)
                {
                    PlayUISound(UISoundType.ClickDefault);
                    _gameControl.Interact(interaction, interactionComponent);
                    handled = true;
                }
            }
            return handled;
        }

        private void Update()
        {
            // _picking stays null until Initialize has run.
            if (_picking == null || _picking.CurrentPickingProvider == null || _picking.CurrentPickingProvider.Focus == null)
                return;
            var interactionComponent = _picking.CurrentPickingProvider.Focus.LogicAsset.GetComponent<IInteractionComponent>();
            foreach (InteractionListElement element in InteractionList.Elements)
            {
                // Only elements whose action is currently active are considered.
                if (!_ingameInput.IngameInteraction.IsActionActive(element.Action))
                    continue;
                var interaction = element.Command;
                var duration = interactionComponent.GetInteractionDuration(interaction);

                // A timed interaction fires once the element's press time exceeds its duration:
                // with a duration of 1.5, a TimePressed of 1.6 triggers and 1.5 does not.
                // Zero-duration interactions are excluded because OnIngameInteraction handles
                // them.
                if (duration > 0.0f && element.TimePressed > duration)
                {
                    _gameControl.Interact(interaction, interactionComponent);
                }
            }
        }
        
        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            // The base implementation returns false, so handled keeps its incoming value; the
            // switch runs only on key down when no earlier handler claimed the action.
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Down && handled == false) {
                switch (action) {
                    case InputAction.DebugIncrease:
                        // Each press shifts the shared slide angle by 5 degrees, so 30 becomes 35.
                        BaseMovementController.SlideAngle += 5f;
                        break;
                    case InputAction.DebugDecrease:
                        BaseMovementController.SlideAngle -= 5f;
                        break;
                    case InputAction.DebugPos1:
                        ShowSlideAngle = !ShowSlideAngle;
                        break;
                    // Reached through the leave-closeup registration made in OnContextChanged.
                    case InputAction.UICancel:
                        PlayUISound(UISoundType.ClickBack);
                        UnityEngine.Debug.Log("exit child context");
                        _gameControl.ExitChildContext();
                        break;
                    default:
                        Debug.LogWarning("action " + action + " not implemented");
                        break;
                }
            }
            return handled;
        }

        /// <summary>
        /// Both fades finish at once, so showing and hiding happen without a transition.
        /// </summary>
        protected override IEnumerator FadeIn()
        {
            yield break;
        }

        protected override IEnumerator FadeOut()
        {
            yield break;
        }

        void OnGUI()
        {
            // Draws the current angle in a 100 by 100 box at the top-left of the screen.
            if (ShowSlideAngle)
                GUI.Label(new Rect(0, 0, 100, 100), "SlideAngle: " + BaseMovementController.SlideAngle.ToString() + "°");
        }
    }
}
