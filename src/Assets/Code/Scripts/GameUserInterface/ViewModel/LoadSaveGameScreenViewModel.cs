/*
 * Lists the savegames newest first as toggle-button widgets, tracks which entry is selected, and
 * asks for confirmation before deleting it. Initialize builds the list provider from ListConfig
 * and fills it. After that, bus messages refresh it: SavegamesChangedMessage re-sorts and rebuilds
 * the whole list, and SavegameDataChangedMessage updates one entry. SetSelectedButton and
 * ClickOnSelectedButton store the chosen widget in _selectedSavegame. DeleteGame reads it to build
 * the confirmation text, and DeleteSavegameHandler reads it again when Submit is pressed. What
 * choosing an entry does is left to the virtual UseSavegame.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class LoadSaveGameScreenViewModel : MenuScreenViewModel, ILockableButtonList
    {

        // notification

        private Notification _confirmDeleteSavegameNotification;

        // list config

        public ListConfig ListConfig;

        // list provider

        protected ListProvider<SavegameItem, SavegameWidget> _savegameListProvider;

        // autoscroll

        private AutoScroll _autoScroll;

        // buttons

        public Button DeleteGameButton;

        /// <summary>
        /// Widget of the last button passed to SetSelectedButton, or null; DeleteGame does nothing
        /// while it is null.
        /// </summary>
        protected SavegameWidget _selectedSavegame;

        private ISavegameManager _savegameManager;


        public LoadSaveGameScreenViewModel()
        {
        }

        /// <summary>
        /// Looked up once on first access and cached, whereas GameControl below asks the
        /// ServiceLocator on every access.
        /// </summary>
        protected ISavegameManager SavegameManager
        {
            get
            {
                if (_savegameManager == null)
                {
                    _savegameManager = ServiceLocator.GetService<ISavegameManager>();
                }
                return _savegameManager;
            }
        }

        protected IGameControl GameControl
        {
            get { return ServiceLocator.GetService<IGameControl>(); }
 
        }

        /// <summary>
        /// The provider is created before UpdateSavegames fills it, and the subscriptions come
        /// last, so neither message handler can run before the provider exists.
        /// </summary>
        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            base.Initialize(interfaceManager);
            _savegameListProvider = new ListProvider<SavegameItem, SavegameWidget>(ListConfig, UpdateSavegameWidget, InitSavegameWidget);
            _autoScroll = GetComponentInChildren<AutoScroll>();

            UpdateSavegames();

            _bus.Subscribe<SavegamesChangedMessage>(OnSavegamesChanged);
            _bus.Subscribe<SavegameDataChangedMessage>(OnSavegameDataChanged);
        }

        /// <summary>
        /// With no valid selection, the first LockableButton found under this transform is
        /// selected, or nothing happens if there is none; with a valid selection, its toggle is
        /// switched on so the highlighted entry also shows as checked.
        /// </summary>
        protected override void SelectDefaultElement()
        {
            if (!IsCurrentSelectionValid())
            {
                var button = transform.GetComponentInChildren<LockableButton>();
                if (button != null)
                {
                    button.Select();
                }
            }
            else
            {
                var button = EventSystem.current.currentSelectedGameObject.GetComponent<LockableButton>();
                button.isOn = true;
            }
            
        }

        /// <summary>
        /// Passed to the list provider as the setup callback for widgets; assigning the layout
        /// group's ToggleGroup makes the entries' toggles mutually exclusive.
        /// </summary>
        protected void InitSavegameWidget(SavegameWidget widget)
        {
            LockableButton lockableButton = widget.GetComponent<LockableButton>();
            lockableButton.group = ListConfig.LayoutGroup.GetComponent<ToggleGroup>();
            widget.InitWidget();
        }

        /// <summary>
        /// Passed to the list provider as the binding callback, which pairs a widget with one
        /// SavegameItem.
        /// </summary>
        private void UpdateSavegameWidget(SavegameWidget widget, SavegameItem data)
        {
            widget.Item = data;
            widget.UpdateWidget();
        }

        /// <summary>
        /// Reselection only happens while the screen is active in the hierarchy; the auto-scroll is
        /// forced afterwards so the view follows the rebuilt list.
        /// </summary>
        private void OnSavegamesChanged(SavegamesChangedMessage obj)
        {
            UpdateSavegames();
            if (gameObject.activeInHierarchy)
            {
                SelectDefaultElement();
            }
            if (_autoScroll != null)
            {
                _autoScroll.ForceUpdate();
            }
        }

        /// <summary>
        /// Only the matching widget is refreshed and the list is not re-sorted, so a changed
        /// LastModification moves the entry only on the next full update.
        /// </summary>
        private void OnSavegameDataChanged(SavegameDataChangedMessage obj)
        {
            _savegameListProvider.UpdateSingleData(obj.Item);
        }

        protected virtual void UpdateSavegames()
        {
            // Sorts a copy of the manager's entries, so the manager's own order is untouched.
            List<SavegameItem> allSavegames = new List<SavegameItem>(SavegameManager.Entries);
            // The comparison is reversed (b against a), giving newest first: entries modified at
            // 10:00 and 12:00 come out 12:00, then 10:00.
            allSavegames.Sort((a, b) => b.LastModification.CompareTo(a.LastModification));
            _savegameListProvider.UpdateData(allSavegames);
        }

        protected virtual void DeleteGame()
        {
            if (_selectedSavegame == null)
                return;

            // Both choices route to DeleteSavegameHandler, which tells them apart by action; the
            // message lists the selected widget's Title, Date and Played values on separate lines.
            _confirmDeleteSavegameNotification = new Notification(
                50,
                new List<NotificationResult>()
                { 
                    new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", DeleteSavegameHandler),
                    new NotificationResult(InputAction.UISubmit, "ui_confirm", "Confirm", DeleteSavegameHandler)
                },
                "notification_deletesavegame_description", "Do you really want to delete this savegame:", "\n" + _selectedSavegame.Title + "\n" + _selectedSavegame.Date + "\n" + _selectedSavegame.Played
            );

            ServiceLocator.GetService<INotificationManager>().AddNotification(_confirmDeleteSavegameNotification);
        }


        protected override bool OnAction(GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction action, GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputState state, bool handled)
        {
            // The base gets the first chance, and OR-ing keeps handled true once any handler has
            // set it.
            handled |= base.OnAction(action, state, handled);

            if (state == InputState.BUTTON_DOWN && !handled)
            {
                // delete game
                if (action == InputAction.UIReset)
                {
                    PlayUISound(Audio.UISoundType.ClickDefault);
                    DeleteGame();
                    handled = true;
                }
            }

            return handled;
        }


        /// <summary>
        /// Reacts only to button-down; Submit deletes the selected widget's Item through the
        /// manager, and both Submit and Cancel then remove the confirmation notification.
        /// </summary>
        private bool DeleteSavegameHandler(InputAction action, InputState state, bool handled)
        {
            if (state == InputState.BUTTON_DOWN)
            {
                Debug.LogWarning("delete Savegame");

                if (action == InputAction.UISubmit)
                {
                    PlayUISound(Audio.UISoundType.ClickConfirm);

                    SavegameManager.DeleteSavegame(_selectedSavegame.Item);
                    handled = true;
                }
                else if (action == InputAction.UICancel)
                {
                    PlayUISound(Audio.UISoundType.ClickAbort);
                    Debug.Log("Canceled");
                    handled = true;
                }
                else
                {
                    throw new NotImplementedException();
                }

                // in any case close menu
                ServiceLocator.GetService<INotificationManager>().RemoveNotification(_confirmDeleteSavegameNotification);
            }

            return handled;
        }

        /// <summary>
        /// UIReset is bound both to the delete button and to a footer hint that uses the same
        /// localization key as the button label below.
        /// </summary>
        protected override void RegisterActions()
        {
            base.RegisterActions();

            InputLayer.RegisterAction(InputAction.UIReset, OnAction, DeleteGameButton);
            
            InputLayer.AddFooterElement(InputAction.UIReset, "ui_loadsavegame_delete", "Delete");
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            DeleteGameButton.GetComponentInChildren<Text>(true).text = Localize("ui_loadsavegame_delete", "Delete");
        }

        protected virtual void UseSavegame(SavegameWidget savegame)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The selection is stored first so UseSavegame and any later delete both see the clicked
        /// widget.
        /// </summary>
        public void ClickOnSelectedButton(LockableButton button)
        {
            SetSelectedButton(button);
            UseSavegame(_selectedSavegame);
        }

        /// <summary>
        /// A null button clears the selection; otherwise the widget is the SavegameWidget on the
        /// button's own GameObject.
        /// </summary>
        public void SetSelectedButton(LockableButton button)
        {
            if (button == null)
            {
                _selectedSavegame = null;
            }
            else
            {
                _selectedSavegame = button.GetComponent<SavegameWidget>();
            }
        }

        /// <summary>
        /// Every list toggle is switched off on hide so the screen does not reopen with a stale
        /// checked entry; SelectDefaultElement checks the selected one again.
        /// </summary>
        public override void OnHideStarted()
        {
            base.OnHideStarted();
            foreach (var lockableButton in transform.GetComponentsInChildren<LockableButton>())
            {
                lockableButton.isOn = false;
            }
        }
    }
}
