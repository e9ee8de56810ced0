/*
 * Handles the game over screen: it plays its own music while shown and maps three input actions to
 * restarting from the newest savegame, opening the load game menu, or stopping the running game.
 * In kiosk mode only the main menu action is registered, and the restart and load buttons are
 * hidden. Each action runs once its input completes, and only when neither the caller nor the base
 * layer has already handled it.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class GameOverScreenViewModel : InputLayerViewModel
    {
        private IMenuStateMachine _menuStateMachine;
        private IGameControl _gameControl;
        private ISavegameManager _savegameManager;

        public Text Label;
        public Button RestartButton;
        public Button LoadGameButton;
        public Button MainMenuButton;

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            _gameControl = ServiceLocator.GetService<IGameControl>();
            _savegameManager = ServiceLocator.GetService<ISavegameManager>();

            base.Initialize(interfaceManager);
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            // The base result is folded in first so that an action the base consumed is not
            // handled a second time below.
            handled |= base.OnAction(action, state, handled);

            if (state == InputState.Completed && !handled)
            {
                switch (action)
                {
                    case InputAction.UISubmit:
                        {
                            // With no savegame nothing else happens and handled keeps its earlier
                            // value, so false is returned unless the base handled the action.
                            SavegameItem snapshot = _savegameManager.GetNewestSavegame();
                            if (snapshot != null)
                            {
                                PlayUISound(UISoundType.BackToPlay);
                                _gameControl.StartGame(snapshot);
                                handled = true;
                            }
                        }
                        break;

                    case InputAction.UIReset:
                        {
                            PlayUISound(UISoundType.ClickDefault);
                            // Only moves the menu to its LoadGame state; the game is not stopped
                            // here.
                            _menuStateMachine.StartTransition("LoadGame");
                            handled = true;
                        }
                        break;

                    case InputAction.UICancel:
                        {
                            PlayUISound(UISoundType.ClickDefault);
                            // The action counts as handled even when no game is running, in which
                            // case only the click sound plays.
                            if (_gameControl.IsGameRunning)
                            {
                                _gameControl.StopGame();
                            }

                            handled = true;
                        }
                        break;
                }
            }

            return handled;
        }

        public override void OnShowStarted()
        {
            base.OnShowStarted();

            // The music started here is stopped again in OnHideStarted.
            ServiceLocator.Instance.GetService<ISoundManager>().PlayMusic(100, "bm_gameover", "music", 1f, true);
        }

        public override void OnHideStarted()
        {
            base.OnHideStarted();
            ServiceLocator.Instance.GetService<ISoundManager>().StopMusic(2f);
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();

            // Kiosk mode drops the submit and reset bindings and hides their buttons, which leaves
            // main menu as the only action on this screen.
            if (!GameRoot.IsKioskMode())
            {
                InputLayer.RegisterAction(InputAction.UISubmit, OnAction, RestartButton);
                InputLayer.AddFooterElement(InputAction.UISubmit, "ui_gameover_lastsave", "Last Save");
                InputLayer.RegisterAction(InputAction.UIReset, OnAction, LoadGameButton);
                InputLayer.AddFooterElement(InputAction.UIReset, "ui_gameover_loadgame", "Load Game");
            }
            else
            {
                RestartButton.gameObject.SetActive(false);
                LoadGameButton.gameObject.SetActive(false);
            }

            InputLayer.RegisterAction(InputAction.UICancel, OnAction, MainMenuButton);
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_gameover_mainmenu", "Main Menu");
        }
    }
}
