/*
 * Shows a static controls screen with a platform-specific picture. Showing it hides the "MainMenu"
 * view model and sets the sprite for PS4, Xbox One or any other platform, and finishing the hide
 * makes the main menu active again. A started UICancel action that the base handler did not handle
 * plays a back sound and asks the menu state machine for its "Back" transition. Localization fills
 * the fixed labels, and on PS4 it swaps the texts of the top-left and bottom-left labels.
 */
#region using statements

using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class ControlsViewModel : InputLayerViewModel
    {
        #region Unity fields

        public Button CloseButton;
        public Text LabelBottomLeft;
        public Text MoveCameraLabel;
        public Text LabelTopLeft;
        public Text StrafingLabel;
        public Text InteractLabel;
        public Image Image;

        public Sprite ControlsPS4;
        public Sprite ControlsXBOX;
        public Sprite ControlsPC;

        #endregion

        #region ViewModel impl.

        /// <summary>
        /// Resolves the menu state machine that OnAction needs for the Back transition, then sets
        /// FadeTime before handing over to base.Initialize.
        /// </summary>
        public override void Initialize (IUserInterfaceManager interfaceManager)
        {
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            FadeTime = 0.0f;
            base.Initialize(interfaceManager);
        }

        protected override void CreateInputLayer()
        {
            base.CreateInputLayer();
            // This has to follow base.CreateInputLayer because it changes the layer created there.
            // With default navigation off, the screen depends on actions it registers explicitly,
            // such as UICancel.
            InputLayer.UseDefaultNavigation = false;
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();

            // UICancel is bound to CloseButton, and the footer shows a hint for the same action
            // under the "ui_close" key.
            InputLayer.RegisterAction(InputAction.UICancel, this.OnAction, CloseButton);
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_close", "Close");
        }

        /// <summary>
        /// The base result is OR-ed in first, so this screen acts only on a Started action that no
        /// one else handled. Any other unhandled started action only logs a warning and leaves
        /// handled false.
        /// </summary>
        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Started && !handled)
            {
                switch(action)
                {
                    case InputAction.UICancel:
                        PlayUISound(Audio.UISoundType.ClickBack);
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

        public override void OnShowStarted()
        {
            base.OnShowStarted();
            // The main menu stays inactive while this screen is up. OnHideFinished reactivates it,
            // so these two calls must stay paired.
            ViewModel.Find("MainMenu").gameObject.SetActive(false);

            // PS4 and Xbox One each get their own sprite. Every other platform, including the
            // editor and desktop builds, falls through to the PC sprite.
            if (UnityEngine.Application.platform == RuntimePlatform.PS4)
            {
                Image.sprite = ControlsPS4;
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.XboxOne)
            {
                Image.sprite = ControlsXBOX;
            }
            else
            {
                Image.sprite = ControlsPC;
            }
        }

        public override void OnHideFinished()
        {
            // Reactivated before base.OnHideFinished runs, mirroring the deactivation in
            // OnShowStarted.
            ViewModel.Find("MainMenu").gameObject.SetActive(true);
            base.OnHideFinished();
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_close", "Close");
            MoveCameraLabel.text = Localize("ui_controls_movecamera", "Move Camera");
            StrafingLabel.text = Localize("ui_controls_strafing", "Strafing");
            InteractLabel.text = Localize("ui_controls_interact", "Interact");

            // On PS4 the bottom-left label reads "Move" and the top-left label reads "Inventory /
            // Diary". On every other platform the two are reversed.
            if (UnityEngine.Application.platform == RuntimePlatform.PS4)
            {
                LabelBottomLeft.text = Localize("ui_controls_move" , "Move");
                LabelTopLeft.text = Localize("ui_controls_inventory", "Inventory") + " / "
                                    + Localize("ui_controls_diary", "Diary");
            }
            else
            {
                LabelTopLeft.text = Localize("ui_controls_move" , "Move");
                LabelBottomLeft.text = Localize("ui_controls_inventory", "Inventory") + " / "
                                       + Localize("ui_controls_diary", "Diary");
            }
        }

        #endregion

        #region Implementation

        private IMenuStateMachine _menuStateMachine;

        #endregion
    }
}
