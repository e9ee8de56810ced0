/*
 * Shows a loading screen while an asynchronous operation runs, and drives the menu state machine
 * through the start, finish and cancel of loading. A start or stop request hands its operation to
 * SetOperation, which publishes ShowLoadingIndicatorMessage, and then triggers the "LoadSnapshot"
 * or "StopGame" transition. ShowAsync raises Loading once the base show completes. Update then
 * waits for any running transition to end and for the operation to be done or absent, clears it
 * and starts "LoadingFinished". Cancel starts "LoadingCanceled" instead, and while the screen is
 * shown the menu background is active and notifications are blocked until hiding finishes.
 */
using System.Collections;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;


namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class LoadingScreenViewModel : InputLayerViewModel, ILoadingScreen
    {

        public Button CancelButton;

        /// <summary>
        /// Fetched in Initialize; Update returns early while it is still null.
        /// </summary>
        private IMenuStateMachine _menuStateMachine;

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

        private IVRManager _vrManager;
        
        /// <summary>
        /// Operation being waited on; null means none, and Progress then reports 1.
        /// </summary>
        private IAsyncOp _currentOperation;

        /// <summary>
        /// A still-running operation is kept and the new one is rejected with an error log; a
        /// finished or null previous operation is replaced. A null argument is stored as null,
        /// which Update treats as done.
        /// </summary>
        public void SetOperation(IAsyncOp operation)
        {

            if ((_currentOperation != null) && !_currentOperation.IsDone)
            {
                Debug.LogError("LoadingScreen already has an operation running");
                return;
            }

            _currentOperation = operation;
            _bus.Publish(new ShowLoadingIndicatorMessage(_currentOperation, this));
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            base.Initialize(interfaceManager);
            _bus.Subscribe<GameStartRequestedMessage>(OnGameStartRequested);
            _bus.Subscribe<GameStopRequestedMessage>(OnGameStopRequested);

            // Registers this instance under ILoadingScreen so other code can reach it through the
            // ServiceLocator.
            ServiceLocator.Instance.RegisterInstance<ILoadingScreen>(this);
        }

        /// <summary>
        /// If an earlier operation is still running, SetOperation keeps it, but the music,
        /// background and transition changes still happen.
        /// </summary>
        private void OnGameStartRequested(GameStartRequestedMessage obj)
        {
            ServiceLocator.GetService<ISoundManager>().StopMusic(2f);
            ViewModel.Find("MenuBackground").gameObject.SetActive(true);
            SetOperation(obj.Operation);
            _menuStateMachine.StartTransition("LoadSnapshot");
        }

        /// <summary>
        /// Runs only when no operation is stored; Update clears it only after loading finishes, so
        /// a stop request during a pending load is ignored.
        /// </summary>
        private void OnGameStopRequested(GameStopRequestedMessage obj)
        {
            if (_currentOperation == null)
            {
                SetOperation(obj.Operation);

                // In kiosk mode the menu music is skipped while the state machine is in
                // "EndGCDemo".
                if (GameRoot.IsKioskMode())
                {
                    if (_menuStateMachine.CurrentStateId != "EndGCDemo")
                    {
                        ServiceLocator.GetService<ISoundManager>().PlayMusic(100, "gc_menu_loop", null, 0.5f, true);
                    }
                }
                else
                {
                    ServiceLocator.GetService<ISoundManager>().PlayMusic(100, "bm_maintheme_demo", null, 0.5f, true);
                }
                ViewModel.Find("MenuBackground").gameObject.SetActive(true);
                _menuStateMachine.StartTransition("StopGame");
            }
        }

        public bool Loading { get; private set; }

        public float Progress
        {
            get
            {
                if (_currentOperation == null)
                {
                    return 1.0f;
                }

                return _currentOperation.Progress;
            }
        }

        /// <summary>
        /// Checking only outside transitions keeps "LoadingFinished" from starting in the middle of
        /// another transition; Loading is cleared first so it fires once per load.
        /// </summary>
        public void Update()
        {

            if ((_menuStateMachine == null) || _menuStateMachine.InTransition)
            {
                return;
            }

            if (Loading)
            {
                if ((_currentOperation == null) || _currentOperation.IsDone)
                {
                    _currentOperation = null;
                    Loading = false;
                    // Next StateMachine State
                    _menuStateMachine.StartTransition("LoadingFinished");
                }
            }
            
        }

        /// <summary>
        /// Loading is set only after the base show has completed, so Update cannot finish loading
        /// while the screen is still appearing.
        /// </summary>
        public override IEnumerator ShowAsync()
        {
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.ShowAsync());

            Loading = true;
        }

        /// <summary>
        /// The background, VR UI and notification block set here are undone in OnHideFinished.
        /// </summary>
        public override void OnShowStarted()
        {
            base.OnShowStarted();

            ViewModel.Find("MenuBackground").gameObject.SetActive(true);

            VRManager.OnOpenUI(true, false);
            ServiceLocator.GetService<INotificationManager>().AddBlockCause(BlockCause.LoadingScreen);
        }

        public override void OnShowFinished()
        {
            base.OnShowFinished();
        }

        public override void OnHideStarted()
        {
            base.OnHideStarted();
        }

        public override void OnHideFinished()
        {
            base.OnHideFinished();
            ViewModel.Find("MenuBackground").gameObject.SetActive(false);

            VRManager.OnCloseUI();
            ServiceLocator.GetService<INotificationManager>().RemoveBlockCause(BlockCause.LoadingScreen);
        }

        /// <summary>
        /// The base handler is not called; any unhandled UICancel button-down cancels loading.
        /// </summary>
        protected override bool OnAction(GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction action, GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputState state, bool handled)
        {

            // abort loading if allowed!
            if (action == InputAction.UICancel && state == InputState.BUTTON_DOWN && !handled)
            {
                ServiceLocator.GetService<ISoundManager>().PlayUISound(GalsaNia.Audio.UISoundType.ClickAbort);
                CancelLoading();

                handled = true;
            }

            return handled;
        }

        private void CancelLoading()
        {
            _menuStateMachine.StartTransition("LoadingCanceled");
        }

        /// <summary>
        /// Both fades are empty iterators, so showing and hiding complete at once without a fade.
        /// </summary>
        protected override IEnumerator FadeIn()
        {
            yield break;
        }

        protected override IEnumerator FadeOut()
        {
            yield break;
        }
    }



}
