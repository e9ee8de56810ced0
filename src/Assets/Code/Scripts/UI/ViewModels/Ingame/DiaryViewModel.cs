/*
 * Drives the diary menu, a set of notebook pages grouped into chapters, each holding entry widgets
 * that are active once their diary entry is. Widgets are collected and keyed by asset id in
 * Initialize and updated one at a time through UpdateEntry or all at once when the game starts.
 * Page changes go through SetPage, which refuses pages without active entries, and
 * UpdateCurrentPage, which shows only that page and toggles the matching chapter button. A dirty
 * flag defers rebuilding the chapter buttons until the diary is shown. Submitting hands the
 * current page's entries to the entry viewer and starts the "ExamineEntry" transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Views;
using UnityEngine;
using Object = System.Object;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class DiaryViewModel : InputLayerViewModel, IDiaryView, ILockableButtonList
    {
        public List<LockableButton> ChapterButtons = new List<LockableButton>();
        public List<NotebookPageWidget> Pages = new List<NotebookPageWidget>();
        public DiaryEntryViewerViewModel DiaryEntryViewer;
        public Button CloseButton;
        public Button ExamineButton;
        private AssetPool _assetPool;
        private ITimeScaleManager _timeScaleManager;
        private IMenuStateMachine _menuStateMachine;
        /// <summary>
        /// Set whenever entry states change, so the next OnShowStarted rebuilds the chapter buttons
        /// once instead of on every update.
        /// </summary>
        private bool _chapterButtonsDirty = true;
        private Dictionary<string, DiaryEntryWidget> _widgets = new Dictionary<string, DiaryEntryWidget>();
        private int _currentPage;
        private List<IDiaryEntryComponent> _entriesToOpen = new List<IDiaryEntryComponent>();

        public DiaryViewModel()
        {
        }

        public bool AnyEntriesActive
        {
            get
            {
                // True when at least one widget in the dictionary is active.
                return _widgets.Any(keyval => keyval.Value.Active);
            }
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            // Services are resolved before base.Initialize, so they are already set when the base
            // class runs.
            _assetPool = ServiceLocator.GetService<AssetPool>();
            _timeScaleManager = ServiceLocator.GetService<ITimeScaleManager>();
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();

            base.Initialize(interfaceManager);
            ServiceLocator.Instance.RegisterInstance<IDiaryView>(string.Empty, this);


            _bus.Subscribe<GameStartingMessage>(OnGameStarting);

            // Includes inactive children, so widgets on hidden pages are found too; each AssetId
            // must be unique, because Dictionary.Add throws on a duplicate key.
            foreach (var widget in GetComponentsInChildren<DiaryEntryWidget>(true))
            {
                _widgets.Add(widget.AssetId, widget);
            }
        }

        private void OnGameStarting(GameStartingMessage obj)
        {
            UpdateAllEntries();
            SetCurrentChapter();
        }

        public void OpenEntries()
        {
            _entriesToOpen.Clear();
            // Without the include-inactive flag only active widgets are found, so only entries
            // already unlocked are opened.
            var curEntries = Pages[_currentPage].GetComponentsInChildren<DiaryEntryWidget>();
            for (var i = 0; i < curEntries.Length; i++)
            {
                var entryAsset = _assetPool.GetAssetById(curEntries[i].AssetId);
                // Any missing asset or component aborts the whole action, so the viewer is not
                // opened with a partial list.
                if (entryAsset == null)
                {
                    Debug.LogError("Could not find asset " + curEntries[i].AssetId);
                    return;
                }
                var diaryEntry = entryAsset.GetComponent<IDiaryEntryComponent>();
                if (diaryEntry == null)
                {
                    Debug.LogError("Asset with asset id " + curEntries[i].AssetId +
                                   " does not have IDiaryEntryComponent");
                    return;
                }
                _entriesToOpen.Add(diaryEntry);
            }
            DiaryEntryViewer.SetShownEntries(_entriesToOpen);
            _menuStateMachine.StartTransition("ExamineEntry");
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Released && !handled)
            {
                switch (action)
                {
                    case InputAction.UISubmit:
                        PlayUISound(UISoundType.ClickDefault);
                        OpenEntries();
                        break;
                    case InputAction.UICancel:
                        _menuStateMachine.StartTransition("Back");
                        handled = true;
                        break;
                    case InputAction.UIPreviousTab:
                        PlayUISound(UISoundType.ClickSwitch);
                        PreviousPage();
                        handled = true;
                        break;
                    case InputAction.UINextTab:
                        PlayUISound(UISoundType.ClickSwitch);
                        NextPage();
                        handled = true;
                        break;
                    default:
                        Debug.LogWarning("action " + action + " not implemented");
                        break;
                }
            }
            return handled;
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();

            InputLayer.RegisterAction(InputAction.UICancel, OnAction, CloseButton);
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_close", "Close");

            // Submit and cancel are bound to the on-screen buttons as well, while the page actions
            // have no button and share one footer hint.
            InputLayer.RegisterAction(InputAction.UISubmit, OnAction, ExamineButton);
            InputLayer.AddFooterElement(InputAction.UISubmit, "ui_inventory_examine", "Examine");

            InputLayer.RegisterAction(InputAction.UIPreviousTab, OnAction);
            InputLayer.RegisterAction(InputAction.UINextTab, OnAction);
            InputLayer.AddFooterElement(new FooterElement(InputAction.UINextTab, "ui_notebook_change_page", "Change page", "Axis", true));
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_close", "Close");
            ExamineButton.GetComponentInChildren<Text>(true).text = Localize("ui_inventory_examine", "Examine");
        }

        private void SetChapter(int chapter)
        {
            var curPageNumber = GetChapterPageNumber(chapter);

            // Falls back first to chapter 1's page and then to page 0 when the requested chapter
            // has no page.
            if (curPageNumber == -1)
            {
                curPageNumber = GetChapterPageNumber(1);
            }
            if (curPageNumber == -1)
            {
                Debug.LogWarning("Did not find page for chapter " + chapter);
                curPageNumber = 0;
            }

            SetPage(curPageNumber);
        }

        private int GetChapterPageNumber(int chapter)
        {
            // Returns the index of the first page of that chapter, or -1 when no page belongs to
            // it.
            return Pages.FindIndex(page => page.Chapter == chapter);
        }

        public void ClickOnSelectedButton(LockableButton button)
        {
        }

        public void SetSelectedButton(LockableButton button)
        {
            // The button at index i stands for chapter i + 1; for example the third button selects
            // chapter 3.
            for (var i = 0; i < ChapterButtons.Count; i++)
            {
                if (button == ChapterButtons[i])
                    SetChapter(i + 1);
            }
        }

        protected override void SelectDefaultElement()
        {
        }

        private void SetCurrentChapter()
        {
            // Picks the highest chapter, from 5 down to 1, whose first page has an active entry; a
            // missing page gives -1, which PageHasEntries treats as empty.
            for (var curChapter = 5; curChapter >= 1; curChapter--)
            {
                if (PageHasEntries(GetChapterPageNumber(curChapter)))
                {
                    SetChapter(curChapter);
                    return; 
                }
            }

            SetChapter(1);
        }

        public override void OnShowStarted()
        {
            _timeScaleManager.Pause(PauseCause.Menu);
            ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.Diary);
            // Rebuilds the chapter buttons only when entries changed since the last rebuild.
            if (_chapterButtonsDirty)
            {
                UpdateChapterButtons();
                _chapterButtonsDirty = false;
            }
            // Page 0, or a page that has lost its entries, makes the diary pick the latest chapter
            // with entries again.
            if (_currentPage == 0 || !PageHasEntries(_currentPage))
            {
                SetCurrentChapter();
            }
            base.OnShowStarted();
        }

        public override void OnHideFinished()
        {
            base.OnHideFinished();
            ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.None);
            // Releases the pause taken in OnShowStarted under the same cause.
            _timeScaleManager.Resume(PauseCause.Menu);
        }

        private bool PageHasEntries(int index)
        {
            if (index >= Pages.Count || index < 0)
                return false;

            var pageObj = Pages[index].gameObject;

            // Inactive children are searched as well, because UpdateCurrentPage deactivates every
            // page but the current one.
            foreach (var entry in pageObj.GetComponentsInChildren<DiaryEntryWidget>(true))
            {
                if (entry.Active)
                    return true;
            }

            return false;
        }

        public void SetPage(int page)
        {
            // Pages without active entries are never shown; for page 0 this is silent, other pages
            // log a warning.
            if (PageHasEntries(page))
            {
                _currentPage = page;
                UpdateCurrentPage();
            }
            else if(page != 0)
            {
                Debug.LogWarning("page " + page + " has no active diary entries");
            }
        }

        public void PreviousPage()
        {
            // Stops at the first page; when the neighbouring page is empty SetPage refuses it, so
            // paging halts there instead of skipping ahead.
            if (_currentPage == 0)
                return;

            SetPage(_currentPage - 1);
        }

        public void NextPage()
        {
            if (_currentPage == Pages.Count - 1)
                return;
            SetPage(_currentPage + 1);
        }

        private void UpdateCurrentPage()
        {
            // Keeps the index inside the page list before it is used.
            _currentPage = Mathf.Clamp(_currentPage, 0, Pages.Count - 1);

            for (var i = 0; i < Pages.Count; i++)
            {
                Pages[i].gameObject.SetActive(i == _currentPage);
            }
            
            for(var i = 0; i < ChapterButtons.Count; i++)
            {
                // Only the button for the current page's chapter is on; for example a chapter 3
                // page turns on ChapterButtons[2].
                ChapterButtons[i].isOn = (i == (Pages[_currentPage].Chapter - 1));
            }

            SelectDefaultElement();
        }

        public void UpdateEntry(IDiaryEntryComponent entry)
        {
            // Entries without a widget change nothing on screen, but the chapter buttons are still
            // marked for rebuild.
            if (_widgets.ContainsKey(entry.Owner.Id))
            {
                _widgets[entry.Owner.Id].Active = entry.Active;
                ServiceLocator.GetService<IIngamePopupView>().ShowIngamePopup(IngamePopupType.DiaryUpdated, 5f);
            }
            _chapterButtonsDirty = true;
        }

        private void UpdateAllEntries()
        {
            foreach (var widget in _widgets.Values)
            {
                var entry = _assetPool.GetComponentById<IDiaryEntryComponent>(widget.AssetId);
                if (entry != null)
                {
                    // Only entries that are found are copied; a missing component logs a warning
                    // and leaves the widget unchanged.
                    widget.Active = entry.Active;
                }
                else
                {
                    Debug.LogWarning("Did not find IDiaryEntryComponent in " + widget.AssetId);
                }
            }
            _chapterButtonsDirty = true;
        }

        private void UpdateChapterButtons()
        {
            // All buttons are hidden first, then each chapter that has a page with an active entry
            // shows its button at index chapter - 1.
            foreach (var button in ChapterButtons)
            {
                button.gameObject.SetActive(false);
            }

            foreach (var page in Pages)
            {
                if (page.GetComponentsInChildren<DiaryEntryWidget>(true).Any(entry => entry.Active))
                {
                    ChapterButtons[page.Chapter - 1].gameObject.SetActive(true);
                }
            }

        }
    }
}
