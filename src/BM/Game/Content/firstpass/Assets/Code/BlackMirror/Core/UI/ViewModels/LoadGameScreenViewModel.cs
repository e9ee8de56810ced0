/*
 * Load-game version of the shared savegame screen. The submit action, bound to LoadGameButton,
 * plays a sound and starts the game from the selected savegame's item.
 */
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class LoadGameScreenViewModel : LoadSaveGameScreenViewModel
    {
        public Button LoadGameButton;

        /// <summary>
        /// A null widget or a missing GameControl returns silently. A widget without an Item logs a
        /// warning. Otherwise the game starts from that item.
        /// </summary>
        protected override void UseSavegame(SavegameWidget savegame)
        {
            if (savegame == null)
            {
                return;
            }

            if (savegame.Item == null)
            {
                Debug.LogWarning("Cannot load savegame. Savegame has no SavegameItem attached");
                return;
            }

            if(GameControl == null)
            {
                return;
            }

            GameControl.StartGame(savegame.Item);
        }

        protected override bool OnAction (InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);
            // Submit is marked handled and plays its sound even when UseSavegame returns early,
            // for example when nothing is selected.
            if (state == InputState.Performed && !handled)
            {
                switch(action)
                {
                    case InputAction.UISubmit:
                        PlayUISound(UISoundType.BackToPlay);
                        UseSavegame(_selectedSavegame);
                        handled = true;
                        break;
                }
            }
            return handled;
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();
            // The footer hint uses the same localization key as the button label, so both read
            // "Load Game" by default.
            InputLayer.RegisterAction(InputAction.UISubmit, OnAction, LoadGameButton);
            InputLayer.AddFooterElement(InputAction.UISubmit, "ui_loadgame_loadgame", "Load Game");
        }

        protected override void LocalizeContent ()
        {
            base.LocalizeContent ();
            transform.FindChild("Title").GetComponent<Text>().text = Localize("ui_loadgame_title", "Load Game");
            LoadGameButton.GetComponentInChildren<Text>(true).text = Localize("ui_loadgame_loadgame", "Load Game");
        }
    }
}
