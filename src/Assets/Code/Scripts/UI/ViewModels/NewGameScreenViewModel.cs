/*
 * Lets the player pick a chapter and start a new game from that chapter's snapshot. Chapter
 * buttons, snapshot ids and localization keys share one index: button i is chapter i + 1 and uses
 * Snapshots[i]. Unlocks are stored as config values named chapter_N, written when an
 * UnlockChapterMessage arrives. They are read back into the buttons' interactable state on
 * initialization and on each config change. Selecting a button records its snapshot, and
 * submitting or clicking starts the game with it.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.Audio;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class NewGameScreenViewModel : MenuScreenViewModel, ILockableButtonList
    {
        public List<LockableButton> ChapterButtons;
        public List<string> Snapshots = new List<string>();
        public Button StartGameButton;
        private string _selectedSnapshot;

        private AssetPool _assetPool;
        private IGameControl _gameControl;
        protected IConfig _config;

        public NewGameScreenViewModel() : base()
        {
        }

        private void StartGame()
        {
            // Uses the id chosen by SetSelectedButton, which is null before any selection or when
            // the selected index had no snapshot.
            IGameSnapshot snapshot = _assetPool.GetComponentById<IGameSnapshotProviderComponent>(_selectedSnapshot);
            _gameControl.StartGame(snapshot);
        }

        /// <summary>
        /// Ignores the selection and starts from Snapshots[0], the first chapter, so the list needs
        /// at least one entry.
        /// </summary>
        public void StartNewGameImmediately()
        {
            // start first chapter
            IGameSnapshot snapshot = _assetPool.GetComponentById<IGameSnapshotProviderComponent>(Snapshots[0]);
            _gameControl.StartGame(snapshot);
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _gameControl = ServiceLocator.GetService<IGameControl>();
            _assetPool = ServiceLocator.GetService<AssetPool>();
            _config = ServiceLocator.GetService<IConfig>();

            base.Initialize(interfaceManager);
            _bus.Subscribe<UnlockChapterMessage>(OnUnlockChapterMessage);
            _bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);
            // Runs once here so the buttons reflect stored unlocks before the screen is first
            // shown; later refreshes come from config changes.
            UpdateAvailableChapters();
        }

        private void OnConfigChanged(ConfigChangedMessage obj)
        {
            UpdateAvailableChapters();
        }

        protected virtual bool ChapterAvailable(int chapterId)
        {
            // chapter 1 is always available
            if (chapterId == 1)
                return true;

            string chapterKey = "chapter_" + chapterId;

            // Requires the key to exist and hold exactly true or True; for example, chapter_3 set
            // to TRUE, or a missing key, leaves chapter 3 locked.
            return (_config.HasValue(chapterKey)
                && (_config.GetValue(chapterKey) == "true" || _config.GetValue(chapterKey) == "True"));
        }

        private void UnlockChapter(int id)
        {
            string chapterKey = "chapter_" + id;

            _config.SetValue(chapterKey, "true");
            // Writes and applies the config only; the buttons are refreshed through
            // OnConfigChanged, not here.
            _config.Apply(false, true);
        }

        public bool AnyChaptersUnlocked()
        {
            // Starts at index 1 so that chapter 1, which is always available, does not count; with
            // three buttons it checks chapter_2 and chapter_3.
            for (int i = 1; i < ChapterButtons.Count; i++)
            {
                if (ChapterAvailable(i + 1)) return true;
            }
            return false;
        }

        private void OnUnlockChapterMessage(UnlockChapterMessage obj)
        {
            UnlockChapter(obj.ChapterId);
        }

        private void UpdateAvailableChapters()
        {
            for (int i = 0; i < ChapterButtons.Count; i++)
            {
                ChapterButtons[i].interactable = ChapterAvailable(i + 1);
            }
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);
            if (state == InputState.Activated && !handled && action == InputAction.UISubmit)
            {
                PlayUISound(UISoundType.BackToPlay);

                StartGame();
                handled = true;
            }
            return handled;
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();

            InputLayer.RegisterAction(InputAction.UISubmit, OnAction, StartGameButton);
            InputLayer.AddFooterElement(InputAction.UISubmit, "ui_newgame_startgame", "Start Game");
        }

        public void ClickOnSelectedButton(LockableButton button)
        {
            StartGame();
        }

        public void SetSelectedButton(LockableButton button)
        {
            int index = ChapterButtons.IndexOf(button);
            // An index past the end of Snapshots logs an error and clears the selection, so
            // StartGame then has no snapshot id.
            if (index < Snapshots.Count)
            {
                _selectedSnapshot = Snapshots[index];
            }
            else
            {
                Debug.LogError("no snapshot defined for sibling index " + index);
                _selectedSnapshot = null;
            }
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();

            StartGameButton.GetComponentInChildren<Text>(true).text = Localize("ui_newgame_startgame", "Start Game");

            for(int i = 0; i<ChapterButtons.Count(); ++i)
            {
                // Keys are numbered from 1, so the first button uses ui_newgame_chapter1 with the
                // default text Chapter 1.
                ChapterButtons[i].GetComponentInChildren<Text>(true).text = Localize("ui_newgame_chapter" + (i + 1).ToString(), "Chapter " + (i + 1).ToString());
            }
        }
    }
}
