/*
 * Shows the game's current inventory as a list of toggle buttons and hands the chosen item to the
 * item viewer. It moves the menu state machine between the list and examine states. Handlers added
 * in Initialize react to items being added or removed, to show, unlock and close requests, and to
 * the action sequence player starting or stopping blocking. A lock flag, stored on the item
 * viewer, works with that blocking state to decide whether the cancel action, its footer hint and
 * the close button are live. Initialize must run before any handler or show/hide callback, because
 * they use the services it fetches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class InventoryScreenViewModel : InputLayerViewModel, ILockableButtonList
    {
        public InventoryItemViewerViewModel ItemViewer;
        public Button CloseButton;
        public LockableButton InventoryListButtonPrefab;
        public Transform InventoryButtonParent;
        public ToggleGroup ToggleGroup;
        /// <summary>
        /// Links each list button to the inventory item it shows. UpdateInventoryItems keeps it in
        /// step with the game inventory, and SetSelectedButton looks items up by button.
        /// </summary>
        public Dictionary<LockableButton, IInventoryAssetComponent> ItemButtonAssets = new Dictionary<LockableButton, IInventoryAssetComponent> ();
        /// <summary>
        /// These objects are switched on and off together by SetListActive, so the list can be
        /// hidden when the screen opens straight into a forced examine.
        /// </summary>
        public List<GameObject> InventoryListElements = new List<GameObject> ();

        IMenuStateMachine _menuStateMachine;
        GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.IVRManager _vrManager;
        IGameControl _gameControl;
        IResourcePackageManager _resources;
        AssetPool _assetPool;
        ActionSequencePlayer _sequencePlayer;
        IIngameInputManager _ingameInput;
        /// <summary>
        /// True while the cancel action, its "ui_back" footer element and the interactable close
        /// button are in place. It keeps SetBackActionActive from registering or removing them
        /// twice.
        /// </summary>
        bool _backActionActive;

        /// <summary>
        /// The value lives on ItemViewer. Setting it also sets the back action, which is on only
        /// when unlocked and the sequence player is not blocking, and passes the lock to the menu
        /// header.
        /// </summary>
        private bool Locked {
            get { return ItemViewer.Locked; }
            set
            {
                ItemViewer.Locked = value;
                SetBackActionActive(!value && !_sequencePlayer.IsBlocking);
                ServiceLocator.GetService<IMenuHeader>().SetLocked(value);
            }
        }

        /// <summary>
        /// Fetched from the service locator on first use, then cached.
        /// </summary>
        protected GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.IVRManager VRManager
        {
            get {
                if (_vrManager == null) {
                    _vrManager = ServiceLocator.Instance.GetService<GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.IVRManager>();
                }
                return _vrManager;
            }
        }

        public override void Initialize (IUserInterfaceManager interfaceManager)
        {
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            _gameControl = ServiceLocator.GetService<IGameControl>();
            _resources = ServiceLocator.GetService<IResourcePackageManager>();
            _assetPool = ServiceLocator.GetService<AssetPool>();
            _sequencePlayer = ServiceLocator.GetService<ActionSequencePlayer>();
            _ingameInput = ServiceLocator.GetService<IIngameInputManager>();

            base.Initialize(interfaceManager);

            _bus.Subscribe<AssetAddedToInventoryMessage>(OnAssetAddedToInventory);
            _bus.Subscribe<AssetRemovedFromInventoryMessage>(OnAssetRemovedFromInventory);
            _bus.Subscribe<ShowInventoryMessage>(ShowInventoryByMessage);
            _bus.Subscribe<UnlockInventoryMessage>(UnlockInventoryByMessage);
            _bus.Subscribe<CloseInventoryMessage>(CloseInventoryByMessage);
            _bus.Subscribe<ActionSequencePlayerBlockingChangedMessage>(OnSequencePlayerBlockingChanged);

            // The back action starts off, so the first SetBackActionActive(true) call actually
            // registers it.
            _backActionActive = false;
            CloseButton.interactable = false;
        }

        private void OnSequencePlayerBlockingChanged (ActionSequencePlayerBlockingChangedMessage obj)
        {
            // Cancel is allowed only while unlocked and not blocking. For example, Blocking = true
            // removes the action and its footer hint, and disables the close button.
            SetBackActionActive(!Locked && !obj.Blocking);
        }

        /// <summary>
        /// With an AssetId, resolves the asset from the pool and requires an
        /// IInventoryAssetComponent. It then opens that item in forced examine, locked if the
        /// message asks. A missing asset or component logs an error and changes nothing. Without an
        /// id, it opens the inventory unless the next state already begins with "Inventory".
        /// </summary>
        void ShowInventoryByMessage(ShowInventoryMessage obj)
        {
            if (!string.IsNullOrEmpty(obj.AssetId))
            {
                var asset = _assetPool.GetAssetById(obj.AssetId);
                if(asset == null)
                {
                    Debug.LogError("Could not find asset " + obj.AssetId);
                    return;
                }
                var item = asset.GetComponent<IInventoryAssetComponent>();
                if(item == null)
                {
                    Debug.LogError("Asset with asset id " + obj.AssetId + " does not have IInventoryAssetComponent");
                    return;
                }
                SetSelectedItem(item, obj.LockInventory);
            }
            else if (!_menuStateMachine.NextStateId.StartsWith("Inventory"))
            {
                _menuStateMachine.StartTransition("Inventory");
            }
        }

        void UnlockInventoryByMessage(UnlockInventoryMessage obj)
        {
            // Only clears the lock, which restores the back action when the sequence player is not
            // blocking. The screen stays open.
            Locked = false;
        }

        void CloseInventoryByMessage(CloseInventoryMessage obj)
        {
            // Acts only when the next state begins with "Inventory". The lock is cleared before
            // the transition, so the back action state is updated first.
            if (_menuStateMachine.NextStateId.StartsWith("Inventory"))
            {
                Locked = false;
                _menuStateMachine.StartTransition("Inventory");
            }
            else
            {
                UnityEngine.Debug.LogWarning("Cannot close inventory. Inventory is not opened.");
            }
        }

        void OnAssetAddedToInventory(AssetAddedToInventoryMessage obj)
        {
            if (obj.ShowPopup)
            {
                // An ItemAdded popup is raised only when the message asks for it. The list is
                // refreshed either way.
                ServiceLocator.GetService<IIngamePopupView>().ShowIngamePopup(IngamePopupType.ItemAdded, 5f);
            }

            UpdateInventoryItems();
        }

        void OnAssetRemovedFromInventory(AssetRemovedFromInventoryMessage obj)
        {
            UpdateInventoryItems();
        }

        /// <summary>
        /// Brings the buttons in line with the inventory without rebuilding them. For example, with
        /// inventory {A, B} and buttons for {A, C}, C's button is destroyed, B gets a new one and
        /// A's is kept. Matching uses Contains and ==.
        /// </summary>
        public void UpdateInventoryItems()
        {
            var inventoryItems = _gameControl.CurrentInventoryItems;

            // ToArray takes a snapshot first, because RemoveButton removes entries from the
            // dictionary being enumerated.
            foreach (var button in ItemButtonAssets.Where(item => !inventoryItems.Contains(item.Value)).ToArray())
            {
                RemoveButton (button);
            }

            // ToArray takes a snapshot first, because CreateButton adds to ItemButtonAssets, which
            // the Any check reads.
            foreach (var item in inventoryItems.Where(item => !ItemButtonAssets.Any(r => r.Value == item)).ToArray())
            {
                CreateButton (item);
            }

            UpdateFooter();
        }

        /// <summary>
        /// The "Examine" submit hint is shown only while at least one item button exists. The Has
        /// checks stop it from being added or removed twice.
        /// </summary>
        private void UpdateFooter()
        {
            if (!IsInitialized) {
                return;
            }

            if (ItemButtonAssets.Any()) {
                if (!InputLayer.HasFooterElement(InputAction.UISubmit, "ui_inventory_examine")) {
                    InputLayer.AddFooterElement(InputAction.UISubmit, "ui_inventory_examine", "Examine");
                }
            } else {
                if (InputLayer.HasFooterElement(InputAction.UISubmit, "ui_inventory_examine")) {
                    InputLayer.RemoveFooterElement(InputAction.UISubmit, "ui_inventory_examine");
                }
            }
        }

        /// <summary>
        /// Each new button joins the toggle group and is recorded before its widget is filled in.
        /// </summary>
        void CreateButton (IInventoryAssetComponent asset)
        {
            var listButton = UserInterfaceManager.InstantiateUIElement<LockableButton> (InventoryListButtonPrefab, InventoryButtonParent);

            listButton.group = ToggleGroup;

            ItemButtonAssets.Add (listButton, asset);
            // Moving each new button to the front puts items created later above earlier ones.
            // After UpdateInventoryItems, the last new inventory item ends up first.
            listButton.transform.SetAsFirstSibling ();

            var widget = listButton.GetComponent<InventoryItemWidget> ();
            widget.gameObject.name = asset.Owner.Id;
            // The title falls back to the owner's Id when the item has no title. LocalizeContent
            // uses the same rule.
            if (asset.ItemTitle == null)
            {
                widget.Name = asset.Owner.Id;
            }
            else
            {
                widget.Name = asset.ItemTitle.Component.Content;
            }

            // A sprite is looked up only when the "inventorySprites" package is loaded and the
            // item names an image. Each other path logs a warning.
            if (_resources.IsPackageLoaded("inventorySprites"))
            {
                if(!string.IsNullOrEmpty(asset.ImageName))
                {
                    widget.Texture = _resources.GetAsset<Texture2D>("inventorySprites", asset.ImageName);
                    if(widget.Texture == null)
                    {
                        Debug.LogWarning("Did not find inventory sprite " + asset.ImageName);
                    }
                }
                else
                {
                    Debug.LogWarning("No image name specified for inventory item " + asset.Owner.Id);
                }
            }
            else
            {
                Debug.LogWarning("inventorySprites package not loaded");
            }

            // The widget is disabled when no texture was set, whichever warning path led here.
            if(widget.Texture == null)
            {
                widget.enabled = false;
            }
        }

        void RemoveButton (KeyValuePair<LockableButton, IInventoryAssetComponent> keyval)
        {
            var button = keyval.Key;

            // The entry is removed from the map before its game object is destroyed.
            ItemButtonAssets.Remove (button);
            Object.Destroy (button.gameObject);
        }

        void SetListActive(bool active)
        {
            foreach (var item in InventoryListElements) 
            {
                item.SetActive (active);
            }
        }

        protected override void LocalizeContent ()
        {
            base.LocalizeContent ();

            // The close button label and every item name are set again in the current language.
            CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_back", "Back");

            foreach (var item in ItemButtonAssets) 
            {
                var widget = item.Key.GetComponent<InventoryItemWidget> ();
                if (item.Value.ItemTitle == null) {
                    widget.Name = item.Value.Owner.Id;
                } else {
                    widget.Name = item.Value.ItemTitle.Component.Content;
                }
            }
        }

        /// <summary>
        /// Acts only on a change of state and only when an input layer exists. A call made before
        /// the layer exists does nothing and leaves the flag unchanged. CreateInputLayer or
        /// OnShowFinished then does the registration later.
        /// </summary>
        private void SetBackActionActive (bool active)
        {
            if (!_backActionActive && active && InputLayer != null) 
            {
                InputLayer.RegisterAction (InputAction.UICancel, OnAction, CloseButton);
                InputLayer.AddFooterElement (InputAction.UICancel, "ui_back", "Back");
                CloseButton.interactable = true;
                _backActionActive = true;
            } 
            else if (_backActionActive && !active && InputLayer != null) 
            {
                InputLayer.UnregisterAction (InputAction.UICancel, OnAction, CloseButton);
                InputLayer.RemoveFooterElement (InputAction.UICancel, "ui_back");
                CloseButton.interactable = false;
                _backActionActive = false;
            }
        }

        public override void OnInputTypeChanged (InputTypeChangedMessage message)
        {
            // In inventory sub-states other than "Inventory.List", the buttons are interactable
            // only with classic input. The header blur gets the same flag.
            if ( _menuStateMachine.CurrentStateId.StartsWith("Inventory.") && 
                _menuStateMachine.CurrentStateId != "Inventory.List")
            {
                foreach(var button in GetComponentsInChildren<LockableButton>())
                {
                    button.interactable = _input.InputType == InputType.Classic;
                }
                ServiceLocator.GetService<IMenuHeader>().Blur(_input.InputType == InputType.Classic);
            }
            base.OnInputTypeChanged (message);
        }

        protected override bool OnAction (InputAction action, InputState state, bool handled)
        {
            // The base handles the action first. Only a performed action left unhandled reaches
            // the switch. Cancel starts the "Back" transition, and any other action logs a
            // warning.
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Performed && !handled)
            {
                switch(action)
                {
                    case InputAction.UICancel:
                        _menuStateMachine.StartTransition("Back");
                        handled = true;
                        break;
                    default:
                        Debug.LogWarning("action " + action + " not implemented");
                        break;
                }
            }
            return handled;
        }

        protected override void CreateInputLayer()
        {
            base.CreateInputLayer();
            // Once the base has made the layer, the back action is registered if unlocked. The
            // sequence player state is checked again in OnShowFinished.
            SetBackActionActive(!Locked);
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();
        }

        protected override bool IsValidSelection (GameObject gameObject)
        {
            if (!base.IsValidSelection (gameObject)) {
                return false;
            }
            var inventoryWidget = gameObject.GetComponent<InventoryItemWidget> ();
            var lockable = gameObject.GetComponent<LockableButton>();
            // Only objects with both an InventoryItemWidget and a LockableButton, as well as
            // passing the base check, count as valid selections.
            return inventoryWidget != null && lockable != null;
        }

        protected override void SelectDefaultElement ()
        {
            // A valid current selection is kept. Otherwise the first valid LockableButton in child
            // order is selected. With no items, nothing is selected.
            if (!IsCurrentSelectionValid()) {
                var buttons = transform.GetComponentsInChildren<LockableButton> ()
                    .Where (button => IsValidSelection (button.gameObject));
                if(buttons.Any()) {
                    buttons.First().Select();
                }
            }
        }

        public void ClickOnSelectedButton(LockableButton button)
        {
        }

        public void SetSelectedButton(LockableButton button)
        {
            // Shows the item linked to the clicked button, then moves to the "ExamineItem" state.
            ItemViewer.SetShownItem(ItemButtonAssets[button]);

            _menuStateMachine.StartTransition("ExamineItem");
        }

        public void SetSelectedItem(IInventoryAssetComponent item, bool lockInventory)
        {
            // The lock is applied before the item is shown and the "ForceExamineItem" transition
            // starts, so the back action and header are already correct.
            Locked = lockInventory;
            ItemViewer.SetShownItem(item);
            _menuStateMachine.StartTransition("ForceExamineItem");
        }

        public override IEnumerator InitializeAsync()
        {
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.InitializeAsync());

            // The item viewer is initialized only if it has not been already. This runs after the
            // base initialization has finished.
            if (!ItemViewer.IsInitialized) {
                yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(ItemViewer.InitializeAsync());
            }
        }

        public override void OnShowStarted ()
        {
            base.OnShowStarted ();
            ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.Inventory);

            VRManager.OnOpenUI (false, true);
            
            // In VR, the game camera is turned off and the "BlackboxCamera" UI camera is turned
            // on. OnHideFinished reverses this.
            if (VRManager.VREnabled)
            {
                GameObject.Find("GameCamera").GetComponent<Camera>().enabled = false;
                UserInterfaceManager.FindUICamera("BlackboxCamera").enabled = true;
            }

            // The item list is hidden only when opening straight into the forced examine state.
            if (_menuStateMachine.NextStateId == "Inventory.ForceExamineItem") {
                SetListActive(false);
            }
            else
            {
                SetListActive(true);
            }
        }

        public override IEnumerator ShowAsync()
        {
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.ShowAsync());
            // The list is refreshed after the base show has finished.
            UpdateInventoryItems();
        }

        public override void OnShowFinished ()
        {
            base.OnShowFinished ();
            // The back action is checked again now that showing is done, this time including the
            // sequence player's blocking state.
            SetBackActionActive(!Locked && !_sequencePlayer.IsBlocking);

            //activate child container
            ViewModel.Find("InventoryItemViewer").gameObject.SetActive(true);
        }

        public override void OnHideStarted ()
        {
            base.OnHideStarted ();
            ViewModel.Find("InventoryItemViewer").gameObject.SetActive(false);
        }

        public override void OnHideFinished ()
        {
            base.OnHideFinished ();
            ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.None);

            VRManager.OnCloseUI();
           
            if (VRManager.VREnabled)
            {
                GameObject.Find("GameCamera").GetComponent<Camera>().enabled = true;
                UserInterfaceManager.FindUICamera("BlackboxCamera").enabled = false;
            }

            // After the camera swap is undone, listeners are told the inventory closed and the
            // "inventory" menu-toggle input blocker is removed.
            _bus.Publish(new ClosedInventoryMessage(this));

            _ingameInput.MenuToggle.RemoveInputBlocker("inventory");
            
            ServiceLocator.GetService<IMenuHeader>().UpdateAvailableScreens();
        }

        protected override void RegisterDefaultNavigation()
        {
            base.RegisterDefaultNavigation();

            // All four directions go through OnNavigate so the selection can be repaired after
            // each move.
            InputLayer.RegisterAction(InputAction.UIDown, OnNavigate);
            InputLayer.RegisterAction(InputAction.UILeft, OnNavigate);
            InputLayer.RegisterAction(InputAction.UIRight, OnNavigate);
            InputLayer.RegisterAction(InputAction.UIUp, OnNavigate);
        }

        protected override bool OnNavigate(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnNavigate(action, state, handled);

            // If the selected button was destroyed or is otherwise invalid after navigating, the
            // default element is selected again.
            if (!IsCurrentSelectionValid())
            {
                SelectDefaultElement();
            }

            return handled;
        }
    }
}
