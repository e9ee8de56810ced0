/*
 * Initialize fetches services, stores the render camera's local start pose and disables the
 * camera; InitializeAsync builds the picking provider and view once the base finishes.
 * SetShownItem starts a preload, and the preload hooks below hide the old item, wait on the
 * factory job and, once instantiated, reset the camera, hook the item's rotator and hand the item
 * to picking. Between OnShowFinished and OnHideStarted _active is set, so Update drives zoom,
 * rotation, moving, picking and held interactions. The back action is registered only while the
 * viewer is neither Locked nor held by a blocking sequence.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination.Rotators;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    // Shows an inventory item's 3D representation, rendered by its own camera: the player turns, moves and
    // zooms it and uses the interactions of its hotspots.
    public class InventoryItemViewerViewModel : AssetLoadingViewModel
    {
        public Button CloseButton;
        public Camera ItemRenderCamera;
        public Transform ItemParent;
        public GameObject LoadingIndicator;

        public InteractionList InteractionList;
        public Transform InteractionPointParent;
        public GameObject InteractionPointPrefab;

        /// <summary>
        /// Rates apply per second of unscaled time and per unit of axis input; MaxMoveDistance caps
        /// the length of the move offset, and MaxZoomFactor caps the zoom relative to the item's
        /// starting zoom.
        /// </summary>
        public float MoveSpeed = 0.5f;
        public float MaxMoveDistance = 0.5f;
        public float ZoomSpeed = 1f;
        public float MaxZoomFactor = 2f;

        private IMenuStateMachine _menuStateMachine;
        private IAssetFactory _assetFactory;
        private IGameControl _gameControl;
        private ISceneObjectMap _sceneObjectMap;
        private ActionSequencePlayer _sequencePlayer;

        private InventoryPickingProvider _pickingProvider;
        private InventoryPickingView _pickingView;
        /// <summary>
        /// Actions whose held interaction already fired during the current press.
        /// </summary>
        private readonly HashSet<InputAction> _heldInteractionsDone = new HashSet<InputAction>();

        private AbstractRotator _rotator;
        /// <summary>
        /// _startZoom is the lower zoom bound; the camera start pose is the local pose read in
        /// Initialize and restored for each item.
        /// </summary>
        private float _startZoom;
        private Vector2 _moveOffset;
        private Vector3 _cameraStartPosition;
        private Quaternion _cameraStartRotation;

        /// <summary>
        /// _active is set from OnShowFinished until OnHideStarted; _backActionActive records
        /// whether the cancel action is registered, so it is never added or removed twice.
        /// </summary>
        private bool _locked;
        private bool _active;
        private bool _backActionActive;

        public bool Locked
        {
            get { return _locked; }
            set
            {
                _locked = value;
                // Setting the lock re-evaluates the back action at once.
                SetBackActionActive(!_locked && !IsSequenceBlocking);
            }
        }

        private bool IsSequenceBlocking
        {
            // False when no sequence player service was found.
            get { return _sequencePlayer != null && _sequencePlayer.IsBlocking; }
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            // Services are fetched before base.Initialize, so any override the base runs during it
            // already has them.
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            _assetFactory = ServiceLocator.GetService<IAssetFactory>();
            _gameControl = ServiceLocator.GetService<IGameControl>();
            _sceneObjectMap = ServiceLocator.GetService<ISceneObjectMap>();
            _sequencePlayer = ServiceLocator.GetService<ActionSequencePlayer>();

            base.Initialize(interfaceManager);

            if (ItemRenderCamera != null)
            {
                _cameraStartPosition = ItemRenderCamera.transform.localPosition;
                _cameraStartRotation = ItemRenderCamera.transform.localRotation;
                // Stays off while hidden; OnShowFinished turns it on.
                ItemRenderCamera.enabled = false;
            }

            // Blocking changes of the sequence player switch the back action on or off.
            _bus.Subscribe<ActionSequencePlayerBlockingChangedMessage>(OnSequencePlayerBlockingChanged);
        }

        public override IEnumerator InitializeAsync()
        {
            // Yielding the coroutine waits for the base to finish; until then _pickingView stays
            // null, and Update and LateUpdate do nothing.
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.InitializeAsync());

            _pickingProvider = new InventoryPickingProvider(ItemRenderCamera, _gameControl, _sceneObjectMap);
            _pickingView = new InventoryPickingView(InputLayer, OnItemInteraction, _pickingProvider, ItemRenderCamera);
            _pickingView.InteractionList = InteractionList;
            _pickingView.InteractionPointParent = InteractionPointParent;
            _pickingView.InteractionPointPrefab = InteractionPointPrefab;
            // Blocked until Update finds the viewer active.
            _pickingView.Blocked = true;
        }

        public void SetShownItem(IInventoryAssetComponent item)
        {
            // Asking again for the requested item does nothing; another item, or null, starts a
            // new preload.
            if (_requestedAsset != item)
            {
                PreloadAsset(item);
            }
        }

        private void OnSequencePlayerBlockingChanged(ActionSequencePlayerBlockingChangedMessage obj)
        {
            // Uses the flag from the message together with the lock.
            SetBackActionActive(!_locked && !obj.Blocking);
        }

        protected override void OnPreloadAssetStarted(IAssetRepresentationComponent assetComponent)
        {
            // A null component means no item is coming, so no loading indicator is shown; the
            // rotator and the picking item and focus are dropped so the old item can't be turned
            // or picked.
            ItemParent.gameObject.SetActive(false);
            if (LoadingIndicator != null)
            {
                LoadingIndicator.SetActive(assetComponent != null);
            }
            _rotator = null;
            if (_pickingProvider != null)
            {
                _pickingProvider.SetItem(null);
                _pickingProvider.FocusItem(null);
            }
        }

        protected override IEnumerator InstantiateAssetAsync(IAssetRepresentationComponent assetComponent)
        {
            if (assetComponent != null)
            {
                IJob instantiation = _assetFactory.InstantiateInventoryItem(assetComponent.Owner, ItemParent);
                // A null job counts as finished.
                while (instantiation != null && !instantiation.IsDone)
                    yield return null;
            }
        }

        protected override IEnumerator DestroyAssetAsync(IAssetRepresentationComponent assetComponent)
        {
            // Nothing was instantiated for a null component.
            if (assetComponent == null)
                yield break;

            IJob destruction = _assetFactory.DestroyInventoryItem(assetComponent.Owner);
            while (destruction != null && !destruction.IsDone)
                yield return null;
        }

        protected override void OnInstantiatedAsset(IAssetRepresentationComponent assetComponent)
        {
            base.OnInstantiatedAsset(assetComponent);

            if (assetComponent != null)
            {
                // Each item starts from the camera's stored pose with no move offset.
                ItemRenderCamera.transform.localPosition = _cameraStartPosition;
                ItemRenderCamera.transform.localRotation = _cameraStartRotation;
                _moveOffset = Vector2.zero;

                // the item's rotator moves the render camera around the item
                _rotator = ItemParent.GetComponentInChildren<AbstractRotator>();
                if (_rotator != null)
                {
                    _rotator.RotationCenter = _rotator.transform;
                    _rotator.RotationObject = ItemRenderCamera.transform;
                    // The zoom found on the rotator becomes the lower zoom bound.
                    _startZoom = _rotator.Zoom;
                    _rotator.ResetPosition();
                }

                if (_pickingProvider != null)
                {
                    // The as-cast hands over null for a component that is not an inventory asset.
                    _pickingProvider.SetItem(assetComponent as IInventoryAssetComponent);
                }
            }

            // Shown only when an item was instantiated.
            ItemParent.gameObject.SetActive(assetComponent != null);
            if (LoadingIndicator != null)
            {
                LoadingIndicator.SetActive(false);
            }
        }

        private void Update()
        {
            if (_pickingView == null)
            {
                return;
            }

            // Unscaled time keeps the viewer working while Time.timeScale is 0.
            float deltaTime = Time.unscaledDeltaTime;
            if (_active)
            {
                UpdateItemTransform(deltaTime);
                _pickingProvider.Update();
                UpdateHeldInteractions();
            }
            // The picking view updates every frame; its Blocked flag follows _active.
            _pickingView.Blocked = !_active;
            _pickingView.Update(deltaTime);
        }

        private void LateUpdate()
        {
            if (_pickingView != null)
            {
                // Anchors update after Update has moved the camera this frame.
                _pickingView.UpdateAnchors();
            }
        }

        private void UpdateItemTransform(float deltaTime)
        {
            if (_rotator == null || InputLayer == null)
            {
                return;
            }

            float zoom = InputLayer.GetAxis(InputAxis.ZoomItem);
            if (zoom != 0f)
            {
                // Clamped between the start zoom and start times MaxZoomFactor: start 1, factor 2,
                // ZoomSpeed 1, axis 1 and deltaTime 0.1 add 0.1 a frame, up to 2.
                _rotator.Zoom = Mathf.Clamp(_rotator.Zoom + deltaTime * ZoomSpeed * zoom, _startZoom, _startZoom * MaxZoomFactor);
            }

            _rotator.Move(InputLayer.GetAxis(InputAxis.RotateItemHorizontal), InputLayer.GetAxis(InputAxis.RotateItemVertical), deltaTime);

            // the rotator places the camera anew each frame, the move offset shifts it sideways in its view plane
            var move = new Vector2(InputLayer.GetAxis(InputAxis.MoveItemHorizontal), InputLayer.GetAxis(InputAxis.MoveItemVertical));
            // With MoveSpeed 0.5, axis (1, 0) and deltaTime 0.1, the offset grows by 0.05 a frame
            // and stops at length 0.5; ClampMagnitude shortens diagonal offsets while keeping
            // their direction.
            _moveOffset = Vector2.ClampMagnitude(_moveOffset + deltaTime * MoveSpeed * move, MaxMoveDistance);
            var cameraTransform = ItemRenderCamera.transform;
            // A positive x offset moves the camera left in its own view, so the item appears to
            // move right.
            cameraTransform.position -= cameraTransform.rotation * new Vector3(_moveOffset.x, _moveOffset.y, 0f);
        }

        private IInteractionComponent FocusedInteractionComponent
        {
            get
            {
                if (_pickingProvider == null || _pickingProvider.Focus == null || _pickingProvider.Focus.LogicAsset == null)
                {
                    return null;
                }
                return _pickingProvider.Focus.LogicAsset.GetComponent<IInteractionComponent>();
            }
        }

        /// <summary>
        /// Handles only interactions of zero duration, and only on activation; the first matching
        /// element runs and marks the input handled. When inactive, already handled, in another
        /// state, without focus or without a match, the handled flag is returned unchanged.
        /// </summary>
        private bool OnItemInteraction(InputAction action, InputState state, bool handled)
        {
            if (!_active || handled || state != InputState.Activated)
            {
                return handled;
            }

            var interactionComponent = FocusedInteractionComponent;
            if (interactionComponent == null)
            {
                return handled;
            }

            foreach (InteractionListElement element in InteractionList.Elements)
            {
                if (element.Action != action)
                    continue;

                if (interactionComponent.GetInteractionDuration(element.Command) == 0f)
                {
                    PlayUISound(UISoundType.ClickDefault);
                    _gameControl.Interact(element.Command, interactionComponent);
                    return true;
                }
            }
            return handled;
        }

        // interactions with a duration fire once the button is held long enough
        private void UpdateHeldInteractions()
        {
            var interactionComponent = FocusedInteractionComponent;
            if (interactionComponent == null)
            {
                // Losing focus forgets fired holds, so a new focus can fire again.
                _heldInteractionsDone.Clear();
                return;
            }

            // Iterates a copy, so Interact changing InteractionList.Elements can't break the loop.
            foreach (InteractionListElement element in new List<InteractionListElement>(InteractionList.Elements))
            {
                if (!element.IsPressed)
                {
                    _heldInteractionsDone.Remove(element.Action);
                    continue;
                }

                var duration = interactionComponent.GetInteractionDuration(element.Command);
                // HashSet.Add returns false when the action is already present, so a hold fires
                // once per press: with duration 1, it fires when TimePressed passes 1 and again
                // only after a release.
                if (duration > 0f && element.TimePressed > duration && _heldInteractionsDone.Add(element.Action))
                {
                    PlayUISound(UISoundType.ClickDefault);
                    _gameControl.Interact(element.Command, interactionComponent);
                }
            }
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            // The base gets the action first; cancel closes the viewer through the Back transition
            // only when nothing has handled it.
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Activated && !handled && action == InputAction.UICancel)
            {
                PlayUISound(UISoundType.ClickBack);
                _menuStateMachine.StartTransition("Back");
                handled = true;
            }
            return handled;
        }

        protected override void CreateInputLayer()
        {
            base.CreateInputLayer();
            // A new input layer re-evaluates the back action.
            SetBackActionActive(!_locked && !IsSequenceBlocking);
        }

        private void SetBackActionActive(bool active)
        {
            // Acts only on a change and only with an input layer; without a layer the flag stays
            // as it is, so a later call retries.
            if (!_backActionActive && active && InputLayer != null)
            {
                InputLayer.RegisterAction(InputAction.UICancel, OnAction, CloseButton);
                InputLayer.AddFooterElement(InputAction.UICancel, "ui_back", "Back");
                CloseButton.interactable = true;
                _backActionActive = true;
            }
            else if (_backActionActive && !active && InputLayer != null)
            {
                InputLayer.UnregisterAction(InputAction.UICancel, OnAction, CloseButton);
                InputLayer.RemoveFooterElement(InputAction.UICancel, "ui_back");
                CloseButton.interactable = false;
                _backActionActive = false;
            }
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            // The first Text under the close button, inactive ones included, gets the label.
            CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_back", "Back");
        }

        public override void OnShowFinished()
        {
            base.OnShowFinished();

            ItemRenderCamera.enabled = true;
            SetBackActionActive(!_locked && !IsSequenceBlocking);
            _active = true;
        }

        public override void OnHideStarted()
        {
            base.OnHideStarted();

            // Deactivates first, then forgets held interactions and runs the picking view once
            // with zero time, so it processes its blocked state before hiding.
            _active = false;
            _heldInteractionsDone.Clear();
            if (_pickingView != null)
            {
                _pickingView.Blocked = true;
                _pickingView.Update(0f);
            }
            ItemRenderCamera.enabled = false;

            // Requests a null asset; the hooks above treat a null component as no item, with no
            // indicator, no instantiation and a hidden item parent.
            PreloadAsset(null);
        }
    }
}
