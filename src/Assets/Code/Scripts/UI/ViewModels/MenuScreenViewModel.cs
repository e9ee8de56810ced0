/*
 * Base for full-screen menu screens: a cancel action plays a back sound and starts the state
 * machine's Back transition, and showing the screen hides the menu header through the IMenuHeader
 * service. Kiosk mode registers no cancel action and no footer hint.
 */
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class MenuScreenViewModel : InputLayerViewModel
    {
        protected IMenuStateMachine _menuStateMachine;

        public MenuScreenViewModel() : base()
        {
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _menuStateMachine = ServiceLocator.Instance.GetService<IMenuStateMachine>();
            base.Initialize(interfaceManager);
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);
            // Only an unhandled activation counts, so a base or other handler that already took
            // UICancel prevents the Back transition.
            if (action == InputAction.UICancel && state == InputState.Activated && !handled)
            {
                PlayUISound(UISoundType.ClickBack);

                Back();
                handled = true;
            }
            return handled;
        }

        private void Back()
        {
            _menuStateMachine.StartTransition("Back");
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();
            if (GameRoot.IsKioskMode()) return;
            InputLayer.RegisterAction(InputAction.UICancel, OnAction);
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_back", "Back");
        }

        public override void OnShowStarted()
        {
            // HeaderType.None also clears all the header's button toggles.
            base.OnShowStarted();
            // hide header
            ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.None);
        }
    }
}
