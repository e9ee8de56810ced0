/*
 * Drives one menu panel that acts as both the title-screen main menu and the in-game pause menu.
 * The panel picks its button layout and input actions from the menu state machine's next state id.
 * ShowAsync loads the menu scene when needed, activates the matching buttons, registers actions
 * and fades in. HideAsync unregisters those actions and fades out, and OnHideFinished resumes time
 * and closes the VR UI. UpdateButtons recomputes which buttons are interactable when InMainList
 * becomes true, when savegames change and when showing finishes. Clicks reach SetSelectedButton,
 * which maps the button's GameObject name back to a MenuButton and then either starts a state
 * transition or acts directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	public class MainMenuViewModel : InputLayerViewModel, ILockableButtonList
	{
		/// <summary>
		/// Member names must equal the child GameObject names under ButtonParent. Find and
		/// SetMenuButtonActive look children up by ToString(), and stringToMenuButton maps names
		/// back.
		/// </summary>
		private enum MenuButton
		{
			ContinueLastSave,
			ContinueGame,
			SaveGame,
			LoadGame,
			NewGame,
			Extras,
			Settings,
			Controls,
			Mappings,
			Credits,
			MainMenu,
			QuitGame
		}

		// UI elements
		public Image Logo;
		public RectTransform ButtonParent;

		// Members
		private bool _inMainList;

		// Managers
		private ITimeScaleManager _timeScaleManager;
		private IMenuStateMachine _menuStateMachine;
		private ISavegameManager _savegameManager;
		private IGameControl _gameControl;
		private IPlatformManager _platformManager;
		private IVRManager _vrManager;

		public const string MAIN_MENU_SCENE_NAME = "loc_menu";

		public MainMenuViewModel()
		{
		}

		/// <summary>
		/// Setting true refreshes the buttons at once. Setting false only stores the flag, so the
		/// buttons keep their current interactable state until the next UpdateButtons call.
		/// </summary>
		public bool InMainList
		{
			get { return _inMainList; }
			set
			{
				_inMainList = value;
				if (_inMainList)
				{
					UpdateButtons();
				}
			}
		}

		/// <summary>
		/// Resolved lazily on first use through ServiceLocator.Instance rather than in Initialize.
		/// </summary>
		protected IVRManager VRManager
		{
			get
			{
				if (_vrManager == null)
				{
					_vrManager = ServiceLocator.Instance.GetService<IVRManager>();
				}
				return _vrManager;
			}
		}

		/// <summary>
		/// The service fields resolved here are used by most handlers below. After base.Initialize
		/// the message subscriptions and the user-display event are attached, and the profile label
		/// is filled once so it is correct before any change arrives.
		/// </summary>
		public override void Initialize(IUserInterfaceManager interfaceManager)
		{
			_timeScaleManager = GameCoreLib.ServiceLocator.GetService<ITimeScaleManager>();
			_menuStateMachine = GameCoreLib.ServiceLocator.GetService<IMenuStateMachine>();
			_savegameManager = GameCoreLib.ServiceLocator.GetService<ISavegameManager>();
			_gameControl = GameCoreLib.ServiceLocator.GetService<IGameControl>();
			_platformManager = GameCoreLib.ServiceLocator.GetService<IPlatformManager>();

			base.Initialize(interfaceManager);
			_bus.Subscribe<SavegamesChangedMessage>(OnSavegamesChanged);
			_bus.Subscribe<PlatformToolkitDataUpdatedMessage>(OnToolkitDataUpdated);
			_platformManager.User.UserDisplayChanged += OnUserChanged;

			// init labels
			UpdateProfileUserName(); 
		}

		void OnToolkitDataUpdated (PlatformToolkitDataUpdatedMessage obj)
		{
			UpdateProfileUserName();
		}

		public bool HasUser()
		{
			return false;
		}

		/// <summary>
		/// Writes the platform user's name into the first Text under the "Profile" element,
		/// inactive ones included. Initialize, toolkit data updates and user display changes all
		/// call this.
		/// </summary>
		public void UpdateProfileUserName()
		{
			Debug.Log("updating username: " + _platformManager.User.GetUserName());
			ViewModel.Find("Profile").GetComponentInChildren<Text>(true).text = _platformManager.User.GetUserName();
		}

		private void OnUserChanged()
		{
			UpdateProfileUserName();
		}

		/// <summary>
		/// While not in the main list the buttons stay as they are; the next time InMainList is set
		/// true picks up the new savegame state.
		/// </summary>
		private void OnSavegamesChanged(SavegamesChangedMessage obj)
		{
			if (_inMainList)
			{
				UpdateButtons();
			}
		}

		/// <summary>
		/// Time is paused only when the panel opens toward a state outside "MainMenu", such as
		/// "IngameMenu", so the title screen is not paused. OnHideFinished resumes it.
		/// </summary>
		public override void OnShowStarted()
		{
			base.OnShowStarted();

			if (!_menuStateMachine.NextStateId.StartsWith("MainMenu"))
			{
				_timeScaleManager.Pause(PauseCause.Menu);
			}
		}

		/// <summary>
		/// Buttons are refreshed before the base finishes showing, so they start out with the right
		/// interactable state.
		/// </summary>
		public override void OnShowFinished()
		{
			if (_inMainList)
			{
				UpdateButtons();
			}

			base.OnShowFinished();
		}

		/// <summary>
		/// Continue-last-save and Load need at least one savegame entry, and Save needs MaySave;
		/// all three also need _inMainList. Extras stays interactable even outside the list.
		/// Example: with no saves and _inMainList true, ContinueLastSave is false while NewGame is
		/// true.
		/// </summary>
		private bool ShouldBeInteractable(MenuButton button)
		{
			switch (button)
			{
				case MenuButton.ContinueLastSave:
				case MenuButton.LoadGame:
					return _savegameManager.Entries.Any() && _inMainList;
				case MenuButton.SaveGame:
					return _gameControl.MaySave && _inMainList;

				case MenuButton.Extras:
					// need it to switch profiles on console!
					return true;

				default:
					return _inMainList;
			}
		}

		/// <summary>
		/// Walks every enum value, including buttons hidden by SetMenuButtonActive, so ButtonParent
		/// must hold a child for each one: Find's result is used without a null check.
		/// </summary>
		public void UpdateButtons()
		{
			foreach (MenuButton value in Enum.GetValues(typeof (MenuButton)))
			{
				bool shouldBeActive = ShouldBeInteractable(value);

				LockableButton button = Find<LockableButton>(value);
				// IsOn is set by pressing this button (basically something hasn't been updated in time)
				// setting IsOn -> false implicitly sets interactable -> false
				if (button.isOn)
				{
					// isOn is cleared first because clearing it also clears interactable;
					// interactable is then set again to the computed value.
					button.isOn = false;
					button.interactable = shouldBeActive;
					if (shouldBeActive)
					{
						button.Select();
					}
				}
				else
				{
					button.interactable = shouldBeActive;
				}
			}

			// A button that just became non-interactable may still hold the selection, so a
			// default is picked instead.
			if (!IsCurrentSelectionValid())
			{
				SelectDefaultElement();
			}
		}

		private void SwitchAccount()
		{
			_platformManager.User.SwitchUser();
		}

		/// <summary>
		/// Cancel here closes the in-game menu: OnAction turns UICancel into the "Continue"
		/// transition.
		/// </summary>
		private void RegisterIngameMenuActions()
		{
			InputLayer.RegisterAction(InputAction.UICancel, OnAction);
			InputLayer.AddFooterElement(InputAction.UICancel, "ui_close", "Close");
			InputLayer.AddFooterElement(InputAction.UISubmit, "ui_select", "Select");
		}

		/// <summary>
		/// Which actions exist depends on the mode and on CanSwitchUser, so each one is checked
		/// before it is removed. The select footer is removed in every case, since
		/// RemoveFooterElement is called without a check.
		/// </summary>
		private void UnregisterActions()
		{
			if (InputLayer.HasAction(InputAction.UICancel))
			{
				InputLayer.UnregisterAction(InputAction.UICancel, OnAction);
				InputLayer.RemoveFooterElement(InputAction.UICancel, "ui_close");
			}
			if (InputLayer.HasAction(InputAction.SwitchAccount))
			{
				InputLayer.UnregisterAction(InputAction.SwitchAccount, OnAction);
				InputLayer.RemoveFooterElement(InputAction.SwitchAccount, "ui_menu_switchaccount");
			}
			InputLayer.RemoveFooterElement(InputAction.UISubmit, "ui_select");
		}

		/// <summary>
		/// The main menu registers no UICancel. The account switch is offered only where the
		/// platform allows it, and the select footer is left out in kiosk mode.
		/// </summary>
		private void RegisterMainMenuActions()
		{
			if (_platformManager.User.CanSwitchUser)
			{
				InputLayer.RegisterAction(InputAction.SwitchAccount, OnAction);
				InputLayer.AddFooterElement(InputAction.SwitchAccount, "ui_menu_switchaccount", "Switch Account");
			}
			if (!GameRoot.IsKioskMode())
			{
				InputLayer.AddFooterElement(InputAction.UISubmit, "ui_select", "Select");
			}
		}

		/// <summary>
		/// A missing child only logs a warning here, whereas Find&lt;T&gt; would throw.
		/// </summary>
		private void SetMenuButtonActive(MenuButton button, bool active)
		{
			Transform buttonTransform = ButtonParent.Find(button.ToString());
			if (buttonTransform != null)
			{
				buttonTransform.gameObject.SetActive(active);
			}
			else
			{
				Debug.LogWarning("Did not find transform for menu button " + button.ToString());
			}
		}

		/// <summary>
		/// In-game layout: continue and main menu are always shown, save, load and settings unless
		/// in kiosk mode, and the logo is hidden.
		/// </summary>
		private void LoadIngameMenuButtons()
		{
			bool isKioskMode = GameRoot.IsKioskMode();

			SetMenuButtonActive(MenuButton.ContinueLastSave, false);
			SetMenuButtonActive(MenuButton.ContinueGame, true);
			SetMenuButtonActive(MenuButton.SaveGame, !isKioskMode);
			SetMenuButtonActive(MenuButton.LoadGame,  !isKioskMode);
			SetMenuButtonActive(MenuButton.NewGame, false);
			SetMenuButtonActive(MenuButton.Extras, false);
			SetMenuButtonActive(MenuButton.Settings, !isKioskMode);
			SetMenuButtonActive(MenuButton.Controls, false);
			SetMenuButtonActive(MenuButton.Mappings, false);
			SetMenuButtonActive(MenuButton.Credits, false);
			SetMenuButtonActive(MenuButton.MainMenu, true);
			SetMenuButtonActive(MenuButton.QuitGame, false);

			Logo.enabled = false;
		}

		/// <summary>
		/// Title layout: quit is hidden in kiosk mode and on console platforms, and Mappings is
		/// hidden in both layouts.
		/// </summary>
		private void LoadMainMenuButtons()
		{
			bool isKioskMode = GameRoot.IsKioskMode();

			SetMenuButtonActive(MenuButton.ContinueLastSave, !isKioskMode);
			SetMenuButtonActive(MenuButton.ContinueGame, false);
			SetMenuButtonActive(MenuButton.SaveGame, false);
			SetMenuButtonActive(MenuButton.LoadGame, !isKioskMode);
			SetMenuButtonActive(MenuButton.NewGame, !isKioskMode);
			SetMenuButtonActive(MenuButton.Extras, !isKioskMode);
			SetMenuButtonActive(MenuButton.Settings, !isKioskMode);
			SetMenuButtonActive(MenuButton.Controls, true);
			SetMenuButtonActive(MenuButton.Mappings, false);
			SetMenuButtonActive(MenuButton.Credits, !isKioskMode);
			SetMenuButtonActive(MenuButton.MainMenu, false);
			SetMenuButtonActive(MenuButton.QuitGame, !isKioskMode && !UnityEngine.Application.isConsolePlatform);

			Logo.enabled = true;
		}

		/// <summary>
		/// With no savegame nothing happens, not even the sound.
		/// </summary>
		private void ContinueLastSavegame()
		{
			var item = _savegameManager.GetNewestSavegame();
			if (item != null)
			{
				PlayUISound(UISoundType.BackToPlay);
				ServiceLocator.GetService<IGameControl>().StartGame(item);
			}
		}

		/// <summary>
		/// Any name that is not an exact match throws, so renaming a button GameObject breaks its
		/// click handling.
		/// </summary>
		private MenuButton stringToMenuButton(string s)
		{
			switch (s)
			{
				case "ContinueLastSave": return MenuButton.ContinueLastSave;
				case "ContinueGame": return MenuButton.ContinueGame;
				case "SaveGame": return MenuButton.SaveGame;
				case "LoadGame": return MenuButton.LoadGame;
				case "NewGame": return MenuButton.NewGame;
				case "Extras": return MenuButton.Extras;
				case "Settings": return MenuButton.Settings;
				case "Controls": return MenuButton.Controls;
				case "Mappings": return MenuButton.Mappings;
				case "Credits": return MenuButton.Credits;
				case "MainMenu": return MenuButton.MainMenu;
				case "QuitGame": return MenuButton.QuitGame;
				default: throw new ArgumentOutOfRangeException("s");
			}
		}

		private Notification _backToMainNotification;

		/// <summary>
		/// The notification is kept in a field so the handler can remove that same instance once it
		/// is answered.
		/// </summary>
		private void ShowBackToMainNotification()
		{
			_backToMainNotification = new Notification(
				50,
				new List<NotificationResult>
				{
					new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", BackToMainNotificationHandler),
					new NotificationResult(InputAction.UISubmit, "ui_confirm", "Confirm", BackToMainNotificationHandler)
				},
				"notification_backtomain_description",
				"Do you really want to go back to main menu? Unsaved progress will be lost."
			);
			Notifications.AddNotification(_backToMainNotification);
		}

		/// <summary>
		/// Acts only on Started. If the input was already handled it returns true and leaves the
		/// notification open. Submit stops the game, cancel only plays a sound, and any other
		/// started action still closes the notification but returns handled unchanged.
		/// </summary>
		private bool BackToMainNotificationHandler(InputAction action, InputState state, bool handled)
		{
			if (state == InputState.Started)
			{
				if (handled) return true;
				switch (action)
				{
					case InputAction.UISubmit:
						PlayUISound(UISoundType.ClickConfirm);
						_gameControl.StopGame();
						handled = true;
						break;

					case InputAction.UICancel:
						PlayUISound(UISoundType.ClickAbort);
						handled = true;
						break;
				}
				Notifications.RemoveNotification(_backToMainNotification);
			}

			return handled;
		}

		public void ClickOnSelectedButton(LockableButton button)
		{ }

		/// <summary>
		/// Button clicks come through here. Each case either starts a menu transition or acts
		/// directly.
		/// </summary>
		public void SetSelectedButton(LockableButton button)
		{
			switch (stringToMenuButton(button.name))
			{
				case MenuButton.ContinueLastSave:
					ContinueLastSavegame();
					break;

				case MenuButton.ContinueGame:
					_menuStateMachine.StartTransition("Continue");
					break;

				// The "NewGame" view model decides the route: with chapters unlocked the chapter
				// screen opens, otherwise the first chapter starts straight away.
				case MenuButton.NewGame:
					var model = ViewModel.Find("NewGame") as NewGameScreenViewModel;
					if (model.AnyChaptersUnlocked())
					{
						// Show chapter levels
						_menuStateMachine.StartTransition("NewGame");
					}
					else
					{
						// Load immediately first chapter
						model.StartNewGameImmediately();
					}
					break;

				case MenuButton.SaveGame:
				case MenuButton.LoadGame:
				case MenuButton.Extras:
				case MenuButton.Settings:
				case MenuButton.Controls:
				case MenuButton.Mappings:
				case MenuButton.Credits:
					// The transition id is the button name itself, for example "Settings".
					_menuStateMachine.StartTransition(button.name);
					break;

				case MenuButton.MainMenu:
					// The confirmation appears only while a game is running; otherwise pressing
					// the button does nothing.
					if (_gameControl.IsGameRunning) ShowBackToMainNotification();
					break;

				case MenuButton.QuitGame:
					UnityEngine.Application.Quit();
					break;

				default:
					throw new ArgumentOutOfRangeException("button");
			}
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the block runs only for a submenu state such
		/// as "MainMenu.Settings", not for "MainMenu.List" or "IngameMenu.List". There, the buttons
		/// beneath the submenu become interactable and the header is blurred only for Classic
		/// input.
		/// </summary>
		public override void OnInputTypeChanged(InputTypeChangedMessage message)
		{
			if (_menuStateMachine.CurrentStateId.StartsWith("MainMenu.") &&
				_menuStateMachine.CurrentStateId != "MainMenu.List" ||
				_menuStateMachine.CurrentStateId.StartsWith("IngameMenu.") &&
				_menuStateMachine.CurrentStateId != "IngameMenu.List")
			{
				foreach (LockableButton button in GetComponentsInChildren<LockableButton>())
				{
					button.interactable = _input.InputType == InputType.Classic;
				}

				ServiceLocator.GetService<IMenuHeader>().Blur(_input.InputType == InputType.Classic);
			}

			base.OnInputTypeChanged(message);
		}

		/// <summary>
		/// The base gets the first chance at the action. UICancel is registered only in the in-game
		/// layout and SwitchAccount only where switching is possible.
		/// </summary>
		protected override bool OnAction(InputAction action, InputState state, bool handled)
		{
			handled |= base.OnAction(action, state, handled);
			if (state == InputState.Started && !handled)
			{
				switch (action)
				{
					case InputAction.SwitchAccount:
						PlayUISound(UISoundType.ClickDefault);
						SwitchAccount();
						handled = true;
						break;

					case InputAction.UICancel:
						_menuStateMachine.StartTransition("Continue");
						handled = true;
						break;
				}
			}
			return handled;
		}

		protected override void RegisterDefaultNavigation()
		{
			base.RegisterDefaultNavigation();
			InputLayer.RegisterAction(InputAction.UIDown, OnNavigate);
			InputLayer.RegisterAction(InputAction.UILeft, OnNavigate);
			InputLayer.RegisterAction(InputAction.UIRight, OnNavigate);
			InputLayer.RegisterAction(InputAction.UIUp, OnNavigate);
		}

		/// <summary>
		/// After the base moves the selection, a selection that landed on something invalid is
		/// replaced by the default.
		/// </summary>
		protected override bool OnNavigate(InputAction action, InputState state, bool handled)
		{
			handled |= base.OnNavigate(action, state, handled);

			if (!IsCurrentSelectionValid())
			{
				SelectDefaultElement();
			}

			return handled;
		}

		/// <summary>
		/// Only interactable LockableButtons count; any other object is never a valid selection.
		/// </summary>
		protected override bool IsValidSelection(GameObject gameObject)
		{
			if (!base.IsValidSelection(gameObject))
			{
				return false;
			}
			var lockableButton = gameObject.GetComponent<LockableButton>();
			return lockableButton != null && lockableButton.interactable;
		}

		/// <summary>
		/// Defaults: a null NextStateId or "MainMenu" gives ContinueLastSave, and "IngameMenu"
		/// gives ContinueGame. Other ids, such as "MainMenu.List", give no default. With no
		/// default, or one that is not interactable (for example ContinueLastSave with no saves),
		/// the first valid button in hierarchy order is selected.
		/// </summary>
		protected override void SelectDefaultElement()
		{
			if (!IsCurrentSelectionValid())
			{
				LockableButton defaultButton = null;
				if (_menuStateMachine.NextStateId == null || _menuStateMachine.NextStateId == "MainMenu")
				{
					defaultButton = Find<LockableButton>(MenuButton.ContinueLastSave);
				}
				else if (_menuStateMachine.NextStateId == "IngameMenu")
				{
					defaultButton = Find<LockableButton>(MenuButton.ContinueGame);
				}

				if (defaultButton == null || !defaultButton.interactable)
				{
					var validButtons =
						ButtonParent.GetComponentsInChildren<LockableButton>()
							.Where(button => IsValidSelection(button.gameObject));
					if (validButtons.Any())
					{
						var firstButton = validButtons.First();
						if(firstButton != null)
							firstButton.Select();
					}
						
				}
				else
				{
					defaultButton.Select();
				}
			}
		}

		/// <summary>
		/// The layout follows NextStateId. Any id that starts with neither "MainMenu" nor
		/// "IngameMenu" throws.
		/// </summary>
		public override IEnumerator ShowAsync()
		{
			if (!IsInitialized)
			{
				yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(InitializeAsync());
			}

			// Always show version label
			ViewModel.Find("Version").gameObject.SetActive(true);

			if (_menuStateMachine.NextStateId == null || _menuStateMachine.NextStateId.StartsWith("MainMenu"))
			{
				VRManager.OnOpenUI(true, false);
				// The scene loads only when it is not already loaded. The background covers the
				// load, and the fader is cleared with zero duration.
				if (!SceneManager.GetSceneByName(MAIN_MENU_SCENE_NAME).isLoaded)
				{
					ViewModel.Find("MenuBackground").gameObject.SetActive(true);
					ServiceLocator.GetService<IScreenFader>()
						.FadeToClear(0.0f);
					AsyncOperation sceneOp = SceneManager.LoadSceneAsync(MAIN_MENU_SCENE_NAME);
					// Yields one frame at a time until the scene load is done.
					while (!sceneOp.isDone)
					{
						yield return null;
					}
				}
				LoadMainMenuButtons();
				RegisterMainMenuActions();

				ViewModel.Find("MenuBackground").gameObject.SetActive(false);

				// The intro logo is optional, so a missing element is skipped.
				var GCIntroLogo = ViewModel.Find("GCIntroLogo");
				if (GCIntroLogo != null)
				{
					GCIntroLogo.gameObject.SetActive(false);
				}
			}
			else if (_menuStateMachine.NextStateId.StartsWith("IngameMenu"))
			{
				VRManager.OnOpenUI(false, true);
				LoadIngameMenuButtons();
				RegisterIngameMenuActions();
			}
			else
			{
				throw new InvalidOperationException();
			}

			// The panel is activated and its subelements updated before the fade-in starts.
			gameObject.SetActive(true);
			UpdateSubelements();

			yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(FadeIn());
		}

		public override IEnumerator HideAsync()
		{
			// Actions are unregistered and the selection cleared before the fade starts.
			UnregisterActions();
			EventSystem.current.SetSelectedGameObject(null);
			UpdateSubelements();

			yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(FadeOut());

			gameObject.SetActive(false);
			Logo.enabled = false; // Remove logo (quick fix for delayed fade out of whole UI)
			ViewModel.Find("Version").gameObject.SetActive(false);
		}

		/// <summary>
		/// Resume is always called, even on the title screen where OnShowStarted did not pause.
		/// </summary>
		public override void OnHideFinished()
		{
			base.OnHideFinished();
			VRManager.OnCloseUI();
			_timeScaleManager.Resume(PauseCause.Menu);

			if (_menuStateMachine.CurrentStateId.StartsWith("MainMenu"))
			{
				ServiceLocator.GetService<IMenuHeader>().Unblur();
			}
		}

		/// <summary>
		/// Looks up the child named after the enum value and returns the first T in it or its
		/// descendants, inactive ones included; a missing child throws because Find's result is not
		/// checked.
		/// </summary>
		private T Find<T>(MenuButton button)
		{
			return ButtonParent.Find(button.ToString()).GetComponentInChildren<T>(true);
		}

		private void Localize(MenuButton button, string locaKey, string @default)
		{
			Find<Text>(button).text = Localize(locaKey, @default);
		}

		/// <summary>
		/// Mappings gets no label here.
		/// </summary>
		protected override void LocalizeContent()
		{
			Localize(MenuButton.ContinueLastSave, "ui_menu_continuelastsave", "Continue");
			Localize(MenuButton.ContinueGame, "ui_menu_continuegame", "Continue");
			Localize(MenuButton.SaveGame, "ui_menu_savegame", "Save Game");
			Localize(MenuButton.LoadGame, "ui_menu_loadgame", "Load Game");
			Localize(MenuButton.NewGame, "ui_menu_newgame", "New Game");
			Localize(MenuButton.Extras, "ui_menu_extras", "Extras");
			Localize(MenuButton.Settings, "ui_menu_settings", "Settings");
			Localize(MenuButton.Controls, "ui_menu_controls", "Controls");
			Localize(MenuButton.Credits, "ui_menu_credits", "Credits");
			Localize(MenuButton.MainMenu, "ui_menu_mainmenu", "Main Menu");
			Localize(MenuButton.QuitGame, "ui_menu_quitgame", "Quit Game");
		}
	}
}
