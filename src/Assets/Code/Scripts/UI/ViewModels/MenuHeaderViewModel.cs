/*
 * Drives the menu header and its four screen buttons: the in-game menu, inventory, diary and quest
 * log. For each screen it decides whether the button is shown and whether it can be used. It turns
 * input actions and button selections into transitions on the menu state machine. Availability is
 * recomputed when interaction blocks change, when the header is locked or unlocked, and during
 * async initialization. Each change of availability registers or unregisters that screen's toggle
 * actions on the in-game MenuToggle input. Previous/next actions cycle through the available
 * screens by enum value, and showing or hiding the header switches blur and grey-scale effects on
 * the UI cameras.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using BlurOptimized = UnityStandardAssets.ImageEffects.BlurOptimized;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class MenuHeaderViewModel : InputLayerViewModel, IMenuHeader, ILockableButtonList
    {

        public LockableButton IngameMenuButton;
        public LockableButton InventoryButton;
        public LockableButton DiaryButton;
        public LockableButton QuestlogButton;

        private IMenuStateMachine _menuStateMachine;
        private Application.IIngameInputManager _ingameInput;
        private IGameControl _gameControl;

        // UI enable/disable
        private bool _locked = false; // do not allow switching
        /// <summary>
        /// True while the game allows character interaction; it gates the inventory, diary and
        /// quest log buttons but not the in-game menu.
        /// </summary>
        private bool _userInputAllowed = true;
        /// <summary>
        /// True while replacing the context is blocked; it gates only the in-game menu button.
        /// </summary>
        private bool _inContextChange = false;

        // Dependent on game content (timeline/items):
        // Availability determined by the game; visibility determined by if buttons should be shown in kiosk mode (Diary/Questlog not available)
        private Dictionary<MenuHeaderScreen, bool> _screenAvailable;

        private DiaryViewModel Diary
        {
            // Looked up by name on every access, so ShouldBeVisible sees the diary's current
            // state; the cast yields null if the found view model is not a DiaryViewModel.
            get { return ViewModel.Find("Diary") as DiaryViewModel; }
        }

        private QuestlogViewModel Questlog
        {
            get { return ViewModel.Find("Questlog") as QuestlogViewModel; }
        }

        public MenuHeaderViewModel()
        {
            // Every screen starts unavailable, so the first UpdateAvailableScreens sees a change
            // for each screen that should be available and registers its input actions then; None
            // has no entry, so SetScreenAvailable must never be called with it.
            _screenAvailable = new Dictionary<MenuHeaderScreen, bool>
            {
                {MenuHeaderScreen.IngameMenu, false},
                {MenuHeaderScreen.Inventory, false},
                {MenuHeaderScreen.Diary, false},
                {MenuHeaderScreen.Questlog, false}
            };
        }

        private void Start()
        {
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            
            // Registered first so the header can be found through the service locator;
            // MenuScreenViewModel uses that service to hide the header.
            ServiceLocator.Instance.RegisterInstance<IMenuHeader>(null, this);

            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            _ingameInput = ServiceLocator.GetService<Application.IIngameInputManager>();
            _gameControl = ServiceLocator.GetService<IGameControl>();
            base.Initialize(interfaceManager);

            // Reads the current block state once here because OnInteractionBlockChanged only sees
            // later changes; screens are not recomputed until InitializeAsync or the first block
            // message.
            _userInputAllowed = ServiceLocator.GetService<IGameControl>().MayInteract(BlockOperations.Character);
            _inContextChange = !ServiceLocator.GetService<IGameControl>().MayInteract(BlockOperations.ReplaceContext);
            _bus.Subscribe<InteractionBlockChangedMessage>(OnInteractionBlockChanged);
        }

        private void OnInteractionBlockChanged(InteractionBlockChangedMessage obj)
        {
           // Mirrors the two flags read in Initialize, then recomputes every screen so buttons and
           // input actions follow the new block.
           _userInputAllowed = obj.MayInteract(BlockOperations.Character);
           _inContextChange = !obj.MayInteract(BlockOperations.ReplaceContext);

            UpdateAvailableScreens();
        }

        public void UpdateAvailableScreens()
        {
            // Visibility and availability are set by separate calls, but ShouldBeAvailable returns
            // false for any hidden screen, so a hidden button is also unavailable.
            foreach (MenuHeaderScreen screen in Enum.GetValues(typeof(MenuHeaderScreen)))
            {
                if (screen == MenuHeaderScreen.None) continue;

                SetScreenAvailable(screen, ShouldBeAvailable(screen));
                SetScreenVisible(screen, ShouldBeVisible(screen));
            }
        }

        private void SetScreenAvailable(MenuHeaderScreen screen, bool available)
        {
            // Only a real change does anything, so repeated updates never register the same action
            // twice or unregister one that was never registered; the dictionary must therefore
            // stay in step with the registrations.
            bool wasAvailable = _screenAvailable[screen];
            if (wasAvailable != available)
            {
                _screenAvailable[screen] = available;

                if (available)
                {
                    RegisterActions(screen);
                }
                else
                {
                    UnregisterActions(screen);
                }

                // a button that is active and no longer available should be deactivated
                LockableButton button = GetHeaderButton(screen);
                if (button.isOn && !available)
                {
                    button.isOn = false;
                }

                // Interactable is only written on a change, so the button keeps its scene state
                // until its availability first flips.
                button.interactable = available;
            }
        }

        private void SetScreenVisible(MenuHeaderScreen screen, bool visible)
        {
            LockableButton button = GetHeaderButton(screen);
            // Unlike availability, visibility is written on every update.
            button.gameObject.SetActive(visible);
        }

        private void RegisterActions(MenuHeaderScreen screen)
        {
            // IngameMenu listens to two actions, UIMenu and ToggleMenu; every case routes to the
            // shared OnAction, which tells the screens apart by action.
            switch (screen)
            {
                case MenuHeaderScreen.IngameMenu:
                    _ingameInput.MenuToggle.RegisterAction(InputAction.UIMenu, OnAction);
                    _ingameInput.MenuToggle.RegisterAction(InputAction.ToggleMenu, OnAction);
                    break;

                case MenuHeaderScreen.Inventory:
                    _ingameInput.MenuToggle.RegisterAction(InputAction.ToggleInventory, OnAction);
                    break;

                case MenuHeaderScreen.Diary:
                    _ingameInput.MenuToggle.RegisterAction(InputAction.ToggleDiary, OnAction);
                    break;

                case MenuHeaderScreen.Questlog:
                    _ingameInput.MenuToggle.RegisterAction(InputAction.ToggleQuestlog, OnAction);
                    break;
            }
        }

        private void UnregisterActions(MenuHeaderScreen screen)
        {
            // Must stay an exact mirror of RegisterActions(screen), with the same actions and the
            // same OnAction handler, or a handler stays registered after its screen becomes
            // unavailable.
            switch (screen)
            {
                case MenuHeaderScreen.IngameMenu:
                    _ingameInput.MenuToggle.UnregisterAction(InputAction.UIMenu, OnAction);
                    _ingameInput.MenuToggle.UnregisterAction(InputAction.ToggleMenu, OnAction);
                    break;

                case MenuHeaderScreen.Inventory:
                    _ingameInput.MenuToggle.UnregisterAction(InputAction.ToggleInventory, OnAction);
                    break;

                case MenuHeaderScreen.Diary:
                    _ingameInput.MenuToggle.UnregisterAction(InputAction.ToggleDiary, OnAction);
                    break;

                case MenuHeaderScreen.Questlog:
                    _ingameInput.MenuToggle.UnregisterAction(InputAction.ToggleQuestlog, OnAction);
                    break;
            }
        }

        /// <summary>
        /// Previous/next are registered regardless of per-screen availability; OnAction leaves them
        /// unhandled when the cycling helpers find no screen.
        /// </summary>
        protected override void RegisterActions()
        {
            base.RegisterActions();

            _ingameInput.MenuToggle.RegisterAction(InputAction.UIPrevious, OnAction);
            _ingameInput.MenuToggle.RegisterAction(InputAction.UINext, OnAction);
        }

        protected override void CreateInputLayer()
        {
            // The header has no input layer of its own; its actions go to the in-game MenuToggle
            // input instead.
            InputLayer = null;
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();

            // Searches inactive children too, so hidden diary and quest log buttons still get
            // their text.
            IngameMenuButton.GetComponentInChildren<Text>(true).text = Localize("ui_header_menu", "Menu");
            InventoryButton.GetComponentInChildren<Text>(true).text = Localize("ui_header_inventory", "Inventory");
            DiaryButton.GetComponentInChildren<Text>(true).text = Localize("ui_header_diary", "Diary");
            QuestlogButton.GetComponentInChildren<Text>(true).text = Localize("ui_header_questlog", "Questlog");
        }

        private bool ShouldBeAvailable(MenuHeaderScreen screen)
        {
            // not visible
            if (!ShouldBeVisible(screen)) return false;

            // state machine
            bool forceExamineActive = _menuStateMachine.NextStateId == "Inventory.ForceExamineItem";
            bool puzzleActive = _menuStateMachine.NextStateId == "Ingame.Puzzle";
            bool creditsActive = _menuStateMachine.NextStateId == "Ingame.Credits";

            // NextStateId is the state being entered, so a puzzle, credits or forced item
            // examination blocks all four screens while it starts. The in-game menu ignores
            // _userInputAllowed and depends on context changes instead, while the other three need
            // character interaction.
            switch (screen)
            {
                case MenuHeaderScreen.IngameMenu:
                    return !_locked && !_inContextChange && !forceExamineActive && !puzzleActive && !creditsActive;
                case MenuHeaderScreen.Inventory:
                case MenuHeaderScreen.Diary:
                case MenuHeaderScreen.Questlog:
                    return !_locked && _userInputAllowed && !forceExamineActive && !puzzleActive && !creditsActive;
            }

            return false;
        }

        private bool ShouldBeVisible(MenuHeaderScreen screen)
        {
            // In kiosk mode the diary and quest log are hidden; outside it, each appears on the
            // next update once its view model reports AnyEntriesActive.
            bool kiosk = GameRoot.IsKioskMode();
            switch (screen)
            {
                case MenuHeaderScreen.IngameMenu:
                case MenuHeaderScreen.Inventory:
                    return true;
                case MenuHeaderScreen.Diary:
                    return !kiosk && Diary.AnyEntriesActive;
                case MenuHeaderScreen.Questlog:
                    return !kiosk && Questlog.AnyEntriesActive;
            }

            return false;
        }

        public LockableButton GetHeaderButton(MenuHeaderScreen screen)
        {
            switch (screen)
            {
                case MenuHeaderScreen.IngameMenu:
                    return IngameMenuButton;
                case MenuHeaderScreen.Inventory:
                    return InventoryButton;
                case MenuHeaderScreen.Diary:
                    return DiaryButton;
                case MenuHeaderScreen.Questlog:
                    return QuestlogButton;
            }

            // Returns null for None, so callers that use the result directly must only pass the
            // four real screens.
            return null;
        }

        public void ClickOnSelectedButton(LockableButton button)
        {
        }

        /// <summary>
        /// Each check skips the transition when the state machine is already heading to that
        /// screen, so selecting a button the header just turned on does not start it again. The
        /// menu and inventory compare the NextStateId prefix, while the diary and quest log compare
        /// the running transition name.
        /// </summary>
        public void SetSelectedButton(LockableButton button)
        {
            if (button == IngameMenuButton)
            {
                if (!_menuStateMachine.NextStateId.StartsWith("IngameMenu"))
                    ToggleScreen(MenuHeaderScreen.IngameMenu);
            }
            else if (button == InventoryButton)
            {
                if (!_menuStateMachine.NextStateId.StartsWith("Inventory"))
                    ToggleScreen(MenuHeaderScreen.Inventory);
            }
            else if (button == DiaryButton)
            {
                if (_menuStateMachine.CurrentTransitionId != "Diary")
                    ToggleScreen(MenuHeaderScreen.Diary);
            }
            else if (button == QuestlogButton)
            {
                if (_menuStateMachine.CurrentTransitionId != "Questlog")
                    ToggleScreen(MenuHeaderScreen.Questlog);
            }
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            // Base handling runs first, and a true result from it stops this method from acting on
            // the same input.
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Activated && !handled)
            {
                switch (action)
                {
                    case InputAction.UIMenu:
                        // don't react on start/back button using gamepad controls in child context
                        if (_input.InputType == Input.Provider.InputType.GamePad && _gameControl.CanExitChildContext()) break;
                        
                        // In the gamepad child-context case above, handled stays false, so the
                        // input is left to other handlers.
                        ToggleScreen(MenuHeaderScreen.IngameMenu);
                        handled = true;
                        break;
                    case InputAction.ToggleMenu:
                        ToggleScreen(MenuHeaderScreen.IngameMenu);
                        handled = true;
                        break;
                    case InputAction.ToggleInventory:
                        ToggleScreen(MenuHeaderScreen.Inventory);
                        handled = true;
                        break;
                    case InputAction.ToggleDiary:
                        ToggleScreen(MenuHeaderScreen.Diary);
                        handled = true;
                        break;
                    case InputAction.ToggleQuestlog:
                        ToggleScreen(MenuHeaderScreen.Questlog);
                        handled = true;
                        break;
                    case InputAction.UIPrevious:
                        // Returns None when no header screen is open or no other screen is
                        // available; then no sound plays and the action stays unhandled.
                        MenuHeaderScreen previousScreen = PreviousAvailableScreen();
                        if (previousScreen != MenuHeaderScreen.None)
                        {
                            PlayUISound(UISoundType.ClickSwitch);
                            ToggleScreen(previousScreen);
                            handled = true;
                        }
                        break;
                    case InputAction.UINext:
                        MenuHeaderScreen nextScreen = NextAvailableScreen();
                        if (nextScreen != MenuHeaderScreen.None)
                        {
                            PlayUISound(UISoundType.ClickSwitch);
                            ToggleScreen(nextScreen);
                            handled = true;
                        }
                        break;

                    default:
                        Debug.LogWarning("action " + action + " not implemented");
                        break;
                }
            }
            return handled;
        }

        private void ToggleScreen(MenuHeaderScreen screen)
        {
            // Key presses and button selections both pass this check, so an unavailable screen
            // cannot be opened from the header; the transition must also exist in the current
            // state, otherwise nothing happens.
            if (!_screenAvailable[screen]) return;

            switch (screen)
            {
                case MenuHeaderScreen.IngameMenu:
                    if (_menuStateMachine.HasTransition("OpenMenu"))
                        _menuStateMachine.StartTransition("OpenMenu");
                    break;

                case MenuHeaderScreen.Inventory:
                    if (_menuStateMachine.HasTransition("Inventory"))
                        _menuStateMachine.StartTransition("Inventory");
                    break;

                case MenuHeaderScreen.Diary:
                    if (_menuStateMachine.HasTransition("Diary"))
                        _menuStateMachine.StartTransition("Diary");
                    break;

                case MenuHeaderScreen.Questlog:
                    if (_menuStateMachine.HasTransition("Questlog"))
                        _menuStateMachine.StartTransition("Questlog");
                    break;
            }
        }
        
        private MenuHeaderScreen CurrentScreen()
        {
            // Maps the current state id by prefix; any other state, including other Notebook
            // states, gives None, which disables previous/next.
            if (_menuStateMachine.CurrentStateId.StartsWith("IngameMenu")) return MenuHeaderScreen.IngameMenu;
            if (_menuStateMachine.CurrentStateId.StartsWith("Inventory")) return MenuHeaderScreen.Inventory;
            if (_menuStateMachine.CurrentStateId.StartsWith("Notebook.Diary")) return MenuHeaderScreen.Diary;
            if (_menuStateMachine.CurrentStateId.StartsWith("Notebook.Questlog")) return MenuHeaderScreen.Questlog;

            return MenuHeaderScreen.None;
        }

        private MenuHeaderScreen NextAvailableScreen(bool loop = true)
        {
            int current = (int)CurrentScreen();
                        
            // Treats value 0 as None and casts plain indices back to the enum, so None must be 0
            // and the four screens must follow it.
            if (current == 0) return MenuHeaderScreen.None;

            // wrap around until we find the next available screen
            var len = Enum.GetValues(typeof(MenuHeaderScreen)).Length;
            // Walks the len - 1 positions after current, wrapping with modulo. For example, with
            // five enum values and current 4, i runs from 5 to 8, giving idx 0 (skipped), then 1,
            // 2 and 3; the first available screen wins.
            for (int i = (current + 1); i < (current + len); i++)
            {
                // get wrapped index without MenuHeaderScreen.None 
                var idx = i % len;
                MenuHeaderScreen screen = (MenuHeaderScreen)idx;

                // a previous loop is not allowed, skip loop, if the previous value was not MenuHeaderScreen.None
                if (idx == 0)
                {
                    // With loop false, reaching None ends the search, so there is no wrap past the
                    // last screen; both callers use the default.
                    if (loop)
                        continue;
                    break;
                }

                if (_screenAvailable[screen]) return screen;
            }
            return MenuHeaderScreen.None;
        }

        private MenuHeaderScreen PreviousAvailableScreen(bool loop = true)
        {
            int current = (int)CurrentScreen();

            if (current == 0) return MenuHeaderScreen.None;
                       
            var len = Enum.GetValues(typeof(MenuHeaderScreen)).Length;

            // Counts down as the mirror of the next search. With five values and current 1, i runs
            // from 5 to 2, giving idx 0 (skipped), then 4, 3 and 2.
            for (int i = (current + len - 1); i > current; i--)
            {                
                var idx = i % len;
                MenuHeaderScreen screen = (MenuHeaderScreen)idx;

                if (idx == 0)
                {
                    if (loop)
                        continue;
                    break;
                }
                if (_screenAvailable[screen]) return screen;
            }
            return MenuHeaderScreen.None;
        }


        public void SetMenuHeaderType(HeaderType type)
        {
            // hide header, if type is none
            gameObject.SetActive(type != HeaderType.None);

            // None hides the whole header and clears every button; the other types only switch
            // their own button on and leave the rest as they are, and any other value throws.
            switch (type)
            {
                case HeaderType.None:
                    IngameMenuButton.isOn = false;
                    InventoryButton.isOn = false;
                    DiaryButton.isOn = false;
                    QuestlogButton.isOn = false;
                    break;

                case HeaderType.IngameMenu:
                    IngameMenuButton.isOn = true;
                    break;

                case HeaderType.Inventory:
                    InventoryButton.isOn = true;
                    break;

                case HeaderType.Diary:
                    DiaryButton.isOn = true;
                    break;

                case HeaderType.Questlog:
                    QuestlogButton.isOn = true;
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        public void SetLocked(bool locked)
        {
            // Every availability rule requires !_locked, so locking makes all screens unavailable
            // at once and unregisters their toggle actions until unlocked.
            _locked = locked;
            UpdateAvailableScreens();
        }

        public override IEnumerator InitializeAsync()
        {
            // First full availability pass, run before the base async initialization continues.
            UpdateAvailableScreens();
            return base.InitializeAsync();
        }

        /// <summary>
        /// Both fades end immediately, so the header appears and disappears at once.
        /// </summary>
        protected override IEnumerator FadeIn()
        {
            yield break;
        }

        protected override IEnumerator FadeOut()
        {
            yield break;
        }

        public override void OnShowStarted()
        {
            base.OnShowStarted();
            // Blur(false) puts the grey scale on the menu camera rather than the background
            // camera; OnHideFinished undoes it with Unblur.
            Blur(false);

            PlayUISound(UISoundType.OpenMenu);
        }

        public override void OnHideFinished()
        {
            base.OnHideFinished();
            Unblur();

            PlayUISound(UISoundType.CloseMenu);
        }

        public void Blur(bool onlyBackground)
        {
            // The blur always goes on the background camera; the flag only picks which camera gets
            // colour correction, the background camera when true or the menu camera when false,
            // and it turns the other camera's correction off.
            Camera backgroundCamera = UserInterfaceManager.FindUICamera("UIBackgroundCamera");
            backgroundCamera.GetComponent<BlurOptimized>().enabled = true;

            if (onlyBackground)
            {
                // GREY SCALE
                backgroundCamera.GetComponent<ColorCorrectionCurves>().enabled = true;
                UserInterfaceManager.FindUICamera("UIMenuCamera").GetComponent<ColorCorrectionCurves>().enabled = false;
            }
            else // blur and grey scale both background and header
            {
                UserInterfaceManager.FindUICamera("UIMenuCamera").GetComponent<ColorCorrectionCurves>().enabled = true;
                backgroundCamera.GetComponent<ColorCorrectionCurves>().enabled = false;
            }
        }

        public void Unblur()
        {
            // Switches off all three effects Blur can turn on, whichever flag Blur was called
            // with.
            Camera backgroundCamera = UserInterfaceManager.FindUICamera("UIBackgroundCamera");

            backgroundCamera.GetComponent<BlurOptimized>().enabled = false;
            backgroundCamera.GetComponent<ColorCorrectionCurves>().enabled = false;
            UserInterfaceManager.FindUICamera("UIMenuCamera").GetComponent<ColorCorrectionCurves>().enabled = false;
        }
    }
}
