/*
 * Shows the diary entries of one notebook page as a vertically scrolling list that can be opened
 * on top of the diary and closed with the cancel action. The diary passes entries in through
 * SetShownEntries, which reuses a growing pool of widget instances and hides the ones it doesn't
 * need. A per-frame update scrolls the view from an input axis and shows the arrow buttons only
 * when the content is taller than the viewport. While the viewer is shown, it hides the diary's
 * own close and examine buttons and pops the menu toggle, restoring both once it is hidden.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Views;
using UnityEngine;
using Object = System.Object;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class DiaryEntryViewerViewModel : InputLayerViewModel
    {
        private IMenuStateMachine _menuStateMachine;
        
        public Button CloseButton;
        public ScrollRect ScrollRect;
        public Button ButtonUp;
        public Button ButtonDown;
        
        public RectTransform WidgetParent;
        public DiaryEntryViewerWidget WidgetPrefab;

        public DiaryViewModel Diary;

        private List<DiaryEntryViewerWidget> _widgets = new List<DiaryEntryViewerWidget>();

        public DiaryEntryViewerViewModel()
        {
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            base.Initialize(interfaceManager);

            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            // Scrolling is driven by this frame update rather than by Unity's Update.
            ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(UpdateDiaryEntryViewer, UpdateType.Frame);
        }

        private void UpdateDiaryEntryViewer(float deltaTime)
        {
            // The input layer exists only while the view takes input, so there is nothing to
            // scroll without it.
            if (InputLayer == null)
                return;

            // A positive distance means the content is taller than the viewport, the only case
            // where scrolling does anything.
            var scrollDistance = ScrollRect.content.rect.height - ScrollRect.viewport.rect.height;

            ButtonUp.gameObject.SetActive(scrollDistance > 0f);
            ButtonDown.gameObject.SetActive(scrollDistance > 0f);

            // The axis value is scaled by frame time and added to the normalized position, then
            // clamped to 0..1; with an axis of 1 and a deltaTime of 0.02 the view moves 2% of its
            // scroll range, so the speed in pixels grows with the content height.
            var newPos = deltaTime * InputLayer.GetAxis(InputAxis.ScrollDiaryEntryViewerVertical);
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(ScrollRect.verticalNormalizedPosition + newPos);
        }

        public void SetShownEntries(List<IDiaryEntryComponent> entries)
        {
            // In a ScrollRect 1 is the top, so each new set of entries starts scrolled to its
            // start.
            ScrollRect.verticalNormalizedPosition = 1f;
            
            for (var i = 0; i < entries.Count; i++)
            {
                DiaryEntryViewerWidget widget;
                // Widgets are pooled: existing ones are reused and new ones are created only when
                // there are more entries than ever before.
                if (i < _widgets.Count)
                {
                    widget = _widgets[i];
                }
                else
                {
                    widget = UserInterfaceManager.InstantiateUIElement(WidgetPrefab, WidgetParent);
                    _widgets.Add(widget);
                }
                widget.Entry = entries[i];
                widget.gameObject.SetActive(true);
            }

            // Unused widgets are hidden and lose their entry; for example with 5 pooled widgets
            // and 3 entries, widgets 3 and 4 are turned off.
            for (var i = _widgets.Count - 1; i >= entries.Count; i--)
            {
                _widgets[i].Entry = null;
                _widgets[i].gameObject.SetActive(false);
            }
        }

        protected override void CreateInputLayer()
        {
            base.CreateInputLayer();
            // This view handles its input itself through the actions it registers, without default
            // navigation.
            InputLayer.UseDefaultNavigation = false;
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();
            InputLayer.RegisterAction(InputAction.UICancel, OnAction, CloseButton);
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_close", "Close");
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_close", "Close");
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            // The base handler runs first, and this view acts only on input the base left
            // unhandled.
            handled |= base.OnAction(action, state, handled);
            if(state == InputState.Released && !handled)
            {
                switch (action)
                {
                    case InputAction.UICancel:
                        PlayUISound(UISoundType.ClickBack);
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
            // The pop here is paired with the push in OnHideFinished, and the diary's buttons are
            // hidden so only this viewer's controls are shown.
            ServiceLocator.GetService<IIngameInputManager>().MenuToggle.Pop();
            Diary.CloseButton.gameObject.SetActive(false);
            Diary.ExamineButton.gameObject.SetActive(false);
        }

        public override void OnHideFinished()
        {
            Diary.CloseButton.gameObject.SetActive(true);
            Diary.ExamineButton.gameObject.SetActive(true);
            ServiceLocator.GetService<IIngameInputManager>().MenuToggle.Push();
            base.OnHideFinished();
        }
    }
}
