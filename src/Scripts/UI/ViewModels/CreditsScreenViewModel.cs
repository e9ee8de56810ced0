/*
 * Builds a nested credits list from an XML text asset when initialized and scrolls it every frame
 * through an update callback. While the input layer is active, the list drifts toward the bottom,
 * or follows the ScrollCreditsVertical axis when that is non-zero. Reaching the bottom or pressing
 * submit or cancel requests the "Back" transition. Showing pauses time for PauseCause.Credits and
 * starts music. Hiding stops the music and resumes time, restarts other music unless the state is
 * "Ingame.Credits", and publishes CreditsFinishedMessage. A StartCreditsMessage on the bus
 * requests the "Credits" transition.
 */
#region using statements

using System;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    /// <summary>
    /// CreditsScreenViewModel is the ViewModel for the Credits screen (where the credits are displayed)
    /// </summary>
    public class CreditsScreenViewModel : InputLayerViewModel
    {
        #region Unity Fields

        public ScrollRect ScrollRect;
        public TextAsset CreditsAsset;
        public LayoutGroup CreditsParent;
        public CreditsElementWidget CreditsTitlePrefab;
        public CreditsElementWidget CreditsFunctionPrefab;
        public CreditsElementWidget CreditsNamePrefab;

        /// <summary>
        /// Both speeds are in rect units per second. UpdateCreditsViewModel turns them into a
        /// normalized step by dividing by the scrollable height.
        /// </summary>
        public float AutoScrollSpeed = 1f;
        public float ManualScrollSpeed = 1f;
        /// <summary>
        /// A normalized position at or below this counts as the end of the list and finishes the
        /// credits.
        /// </summary>
        private const float NEARLY_ZERO = 0.00001f;

        #endregion

        #region Implementation

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            // The services are resolved before base.Initialize so they are set before any later
            // callback uses them.
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            _config = ServiceLocator.GetService<IConfig>();
            _timeScaleManager = ServiceLocator.GetService<ITimeScaleManager>();
            base.Initialize(interfaceManager);

            var updateProvider = ServiceLocator.GetService<IUpdateProvider>();
            // From here the callback runs every frame. It returns at once unless the input layer
            // exists and is active, so scrolling happens only while this screen holds input.
            updateProvider.RegisterUpdate(UpdateCreditsViewModel);
            _bus.Subscribe<StartCreditsMessage>(StartCreditsPerMessage);

            // Position 1 is the top of a ScrollRect, so the list starts at its first title.
            CreateCredits();
            ScrollRect.verticalNormalizedPosition = 1.0f;
        }

        private void StartCreditsPerMessage(StartCreditsMessage obj)
        {
            _menuStateMachine.StartTransition("Credits");
        }

        public override void OnShowStarted()
        {
            // Time is paused before the base show and resumed in OnHideFinished after the base
            // hide, both under the same PauseCause.
            _timeScaleManager.Pause(PauseCause.Credits);
            base.OnShowStarted();
            // Reset to the top on every show, so each viewing starts from the beginning.
            ScrollRect.verticalNormalizedPosition = 1.0f;
            ServiceLocator.GetService<ISoundManager>().PlayMusic(101, "bm_trailer", null, 0.5f, true);
        }

        public override void OnHideStarted()
        {
            ServiceLocator.GetService<ISoundManager>().StopMusic(0.0f);
            base.OnHideStarted();
        }

        public override void OnHideFinished()
        {
            base.OnHideFinished();
            _timeScaleManager.Resume(PauseCause.Credits);
            // The main-menu track is skipped when the current state is "Ingame.Credits", so the
            // menu music does not start in that state.
            if (_menuStateMachine.CurrentStateId != "Ingame.Credits")
            {
                ServiceLocator.GetService<ISoundManager>().PlayMusic(100, "bm_maintheme_demo", null, 0.5f, true);
            }
            _bus.Publish<CreditsFinishedMessage>(new CreditsFinishedMessage(this));
        }


        private void ClearCredits()
        {
            // Unity's Destroy is deferred to the end of the frame, so the old widgets still exist
            // while CreateCredits adds the new ones in the same call.
            var children = CreditsParent.GetComponentsInChildren<CreditsElementWidget>();
            foreach (var child in children)
                Destroy(child.gameObject);
        }

        private void CreateCredits()
        {
            ClearCredits();

            // The XML nests title, function and name nodes, each carrying a "value" attribute.
            // Titles go into CreditsParent, functions into their title's Content, and names into
            // their function's Content.
            var xml = XmlHelper.FromString(CreditsAsset.text);
            var titles = xml.GetChildNodesOnly("title");

            foreach (XmlHelper title in titles)
            {
                var titleElement = CreateCreditsElement("title", title.GetAttribute("value"), CreditsParent);
                var functions = title.GetChildNodesOnly("function");

                foreach (XmlHelper function in functions)
                {
                    var functionElement = CreateCreditsElement("function", function.GetAttribute("value"),
                        titleElement.Content);
                    var names = function.GetChildNodesOnly("name");

                    foreach (XmlHelper name in names)
                    {
                        var nameElement = CreateCreditsElement("name", name.GetAttribute("value"),
                            functionElement.Content);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the type string to a prefab and sets its text. For an unknown type it logs an error
        /// and returns null without instantiating anything.
        /// </summary>
        private CreditsElementWidget CreateCreditsElement(string type, string text, LayoutGroup parent)
        {
            CreditsElementWidget element = null;

            switch (type)
            {
                case "title":
                    element = UserInterfaceManager.InstantiateUIElement <CreditsElementWidget>(CreditsTitlePrefab, parent.transform);
                    break;
                case "function":
                    element = UserInterfaceManager.InstantiateUIElement<CreditsElementWidget>(CreditsFunctionPrefab, parent.transform);
                    break;
                case "name":
                    element = UserInterfaceManager.InstantiateUIElement<CreditsElementWidget>(CreditsNamePrefab, parent.transform);
                    break;
                default:
                    Debug.LogError("Cannot create credits element of type " + type);
                    return null;
            }

            element.Text = text;
            return element;
        }

        /// <summary>
        /// Update the Credits scrollbar
        /// </summary>
        /// <param name="deltaTime">Time since last Update</param>
        private void UpdateCreditsViewModel(float deltaTime)
        {
            if(InputLayer == null || !InputLayer.Active)
            {
                return;
            }

            // Scrollable distance is content height minus viewport height. For example, content
            // 2000 and viewport 500 give 1500. A difference of exactly zero skips the update,
            // which also avoids dividing by zero below.
            var totalScrollSpace = (ScrollRect.content.rect.height - ScrollRect.viewport.rect.height);
            if (totalScrollSpace == 0)
                return;

            // For example, with axis 0, deltaTime 0.02 and AutoScrollSpeed 50, the step is -1.
            // That moves the normalized position down by 1/1500, toward the bottom.
            var newAutoScrollSpeed = deltaTime * ManualScrollSpeed *
                                     InputLayer.GetAxis(InputAxis.ScrollCreditsVertical);
            if (newAutoScrollSpeed == 0)
                newAutoScrollSpeed = -deltaTime * AutoScrollSpeed;
            // Clamp01 keeps the position in 0..1, so manual scrolling cannot pass the top or the
            // bottom.
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(ScrollRect.verticalNormalizedPosition + newAutoScrollSpeed/totalScrollSpace);

            // Either auto-scroll or manual scrolling down to the bottom ends the credits.
            if (ScrollRect.verticalNormalizedPosition <= NEARLY_ZERO)
            {
                FinishCredits();
            }
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();

            // Submit and cancel go to OnAction, while the four actions below go to OnCheatAction.
            InputLayer.RegisterAction(InputAction.UISubmit, OnAction);
            InputLayer.RegisterAction(InputAction.UICancel, OnAction);
            InputLayer.RegisterAction(InputAction.UINext, OnCheatAction);
            InputLayer.RegisterAction(InputAction.UIPrevious, OnCheatAction);
            InputLayer.RegisterAction(InputAction.ChoiceX, OnCheatAction);
            InputLayer.RegisterAction(InputAction.ChoiceY, OnCheatAction);
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);

            if (state == InputState.Started && !handled)
            {
                switch (action)
                {
                    case InputAction.UISubmit:
                    case InputAction.UICancel:
                        PlayUISound(Audio.UISoundType.ClickDefault);
                        FinishCredits();
                        handled = true;
                        break;
                }
            }

            return handled;
        }

        private bool OnCheatAction(InputAction action, InputState state, bool handled)
        {
            if (state == InputState.Started)
            {
                // This runs on the Started event of any of the four actions. The config is written
                // once the last one starts while the other three are still active.
                var all = InputLayer.IsActionActive(InputAction.UINext) &&
                          InputLayer.IsActionActive(InputAction.UIPrevious) &&
                          InputLayer.IsActionActive(InputAction.ChoiceX) &&
                          InputLayer.IsActionActive(InputAction.ChoiceY);
                if (all)
                {
                    _config.SetValue("chapter_2", "true");
                    _config.SetValue("chapter_3", "true");
                    _config.SetValue("chapter_4", "true");
                    _config.SetValue("chapter_5", "true");
                    // Writes the four chapter_2 to chapter_5 values as "true" before Apply. The
                    // handled flag passes through unchanged.
                    _config.Apply(false, true);
                }
            }

            return handled;
        }

        private void FinishCredits()
        {
            _menuStateMachine.StartTransition("Back");
        }

        #endregion

        #region Fields

        private IMenuStateMachine _menuStateMachine;
        private ITimeScaleManager _timeScaleManager;
        private IConfig _config;

        #endregion
    }
}
