/*
 * Drives the extras menu screen: it keeps a count of collected photo pieces in the shared config
 * and pushes that count and each puzzle's solved flag onto the puzzle widgets. It also unlocks art
 * gallery widgets by chapter flags read from the same config. Found-piece, unlocked-chapter and
 * config-changed bus messages, as well as the start of showing, all lead to the same refresh
 * followed by the default-selection step. The art gallery resource package is requested before the
 * base show runs and released after the base hide ends. Opening an image only works between the
 * end of showing and the start of hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class ExtrasScreenViewModel : MenuScreenViewModel
    {
        public Text PuzzlesLabel;
        public Text ArtGalleryLabel;
        public ArtGalleryViewModel ArtGallery;

        private IResourcePackageManager _resources;
        private IConfig _config;

        /// <summary>
        /// True only from the end of the show animation until hiding starts; OpenImage refuses to
        /// run outside that window.
        /// </summary>
        private bool _active;

        private const string PHOTO_PIECES_KEY = "photo_pieces";
        /// <summary>
        /// Added to the stored count on each found-piece message; with the default of 1 and a
        /// stored value of 3, the next message stores 4.
        /// </summary>
        public int PhotoPiecesPerPieceFound = 1;

        private PuzzleViewModel PuzzleViewModel
        {
            get { return (ViewModel.Find("Puzzle") as PuzzleViewModel); }
        }

        /// <summary>
        /// Stored as a decimal string under photo_pieces, and a missing key reads as 0. int.Parse
        /// throws FormatException if the stored value is not an integer. Apply is called after
        /// every single write.
        /// </summary>
        private int PhotoPieces
        {
            get
            {
                if (_config.HasValue(PHOTO_PIECES_KEY))
                {
                    return int.Parse(_config.GetValue(PHOTO_PIECES_KEY));
                }
                return 0;
            }
            set
            {
                _config.SetValue(PHOTO_PIECES_KEY, value.ToString());
                _config.Apply();
            }
        }

        /// <summary>
        /// Services are resolved first, and the bus subscriptions are made only after
        /// base.Initialize has run, since _bus is a base member.
        /// </summary>
        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _resources = ServiceLocator.GetService<IResourcePackageManager>();
            _config = ServiceLocator.GetService<IConfig>();

            base.Initialize(interfaceManager);

            _bus.Subscribe<PhotoPieceFoundMessage>(OnPhotoPieceFound);
            _bus.Subscribe<UnlockChapterMessage>(OnUnlockChapterMessage);
            _bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);
        }

        private void OnPhotoPieceFound(PhotoPieceFoundMessage obj)
        {
            // The new count is written before UpdatePuzzles reads it back, so the widgets see the
            // incremented value.
            PhotoPieces += PhotoPiecesPerPieceFound;

            UpdatePuzzles();
            ServiceLocator.GetService<IIngamePopupView>().ShowIngamePopup(IngamePopupType.PhotoPieceFound);
        }

        private void OnConfigChanged(ConfigChangedMessage obj)
        {
            UpdatePuzzles();
            UpdateArtGallery();
            SelectDefaultElement();
        }

        private void OnUnlockChapterMessage(UnlockChapterMessage obj)
        {
            UpdateArtGallery();
            SelectDefaultElement();
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();

            InputLayer.AddFooterElement(InputAction.UISubmit, "ui_select", "Select");
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();

            PuzzlesLabel.text = Localize("ui_extras_puzzles_label", "Puzzles");
            ArtGalleryLabel.text = Localize("ui_extras_artgallery_label", "Art Gallery");
        }

        public void OpenPuzzle(string puzzleId)
        {
            Asset asset = ServiceLocator.GetService<AssetPool>().GetAssetById(puzzleId);
            var puzzle = asset.GetComponent<IPuzzleAssetComponent>();
            puzzle.ShowPuzzle(false);
        }

        public void OpenImage(string imageId, float scale)
        {
            if (!_active)
            {
                Debug.LogWarning("Extras: Trying to open image " + imageId + " while Extras screen is not active");
                return;
            }

            // The texture comes from the artGallery package that ShowAsync requested and HideAsync
            // releases, which is why the _active check above guards this call.
            Texture tex = _resources.GetAsset<Texture>("artGallery", imageId);
            ArtGallery.SetImage(tex, scale);
            _menuStateMachine.StartTransition("ArtGallery");
        }

        public override void OnShowStarted()
        {
            base.OnShowStarted();

            UpdatePuzzles();
            UpdateArtGallery();
            SelectDefaultElement();
        }

        public override void OnShowFinished()
        {
            base.OnShowFinished();
            _active = true;
        }

        public override void OnHideStarted()
        {
            _active = false;
            base.OnHideStarted();
        }

        public override IEnumerator ShowAsync()
        {
            // Polls once per frame until the request completes, so the base show never starts
            // before gallery textures can be loaded.
            IAsyncOp op = _resources.RequestPackage("artGallery", "extras");
            while (!op.IsDone)
            {
                yield return null;
            }

            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.ShowAsync());
        }

        public override IEnumerator HideAsync()
        {
            yield return ServiceLocator.GetService<ICoroutineRoot>().RunAsync(base.HideAsync());

            // Released only after the base hide coroutine has finished, so textures stay available
            // while the screen animates out.
            _resources.ReleasePackage("artGallery", "extras");
        }

        private bool IsPuzzleSolved(string puzzleId)
        {
            // Solved only when the stored value equals true.ToString(), which is "True"; a stored
            // "true" counts as unsolved here.
            return _config.HasValue(puzzleId) && _config.GetValue(puzzleId) == true.ToString();
        }

        private void UpdatePuzzles()
        {
            int photoPieces = PhotoPieces;

            // Passing true includes inactive puzzle widgets, so hidden ones also receive current
            // counts.
            UnlockablePuzzleWidget[] puzzles = GetComponentsInChildren<UnlockablePuzzleWidget>(true);
            foreach (UnlockablePuzzleWidget widget in puzzles)
            {
                widget.UnlockedPieces = photoPieces;
                widget.Solved = IsPuzzleSolved(widget.PuzzleId);
            }
        }

        private bool ChapterAvailable(int chapterId)
        {
            if (chapterId == 1) return true; // always unlocked

            // For chapter 3 the key is chapter_3, and both "true" and "True" count as unlocked; a
            // missing key means locked.
            string key = "chapter_" + chapterId;
            return _config.HasValue(key) && (_config.GetValue(key) == "true" || _config.GetValue(key) == "True");
        }

        private void UpdateArtGallery()
        {
            // Without the includeInactive flag only active gallery widgets are refreshed, unlike
            // UpdatePuzzles.
            ArtGalleryWidget[] widgets = GetComponentsInChildren<ArtGalleryWidget>();
            foreach (var widget in widgets)
            {
                widget.Unlocked = ChapterAvailable(widget.UnlockWithChapter);
            }
        }

        /// <summary>
        /// Accepts a selection only if the base accepts it and it lies under a puzzle or gallery
        /// widget whose button is interactable; anything else on this screen is rejected.
        /// </summary>
        protected override bool IsValidSelection(GameObject gameObject)
        {
            if (!(base.IsValidSelection(gameObject)))
            {
                return false;
            }

            UnlockablePuzzleWidget pw = gameObject.GetComponentInParent<UnlockablePuzzleWidget>();
            if (pw != null)
            {
                if (pw.Button.interactable)
                {
                    return true;
                }
            }

            ArtGalleryWidget aw = gameObject.GetComponentInParent<ArtGalleryWidget>();
            if (aw != null)
            {
                if (aw.Button.interactable)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void SelectDefaultElement()
        {
            // Does nothing while the current selection is still valid. Otherwise the first valid
            // puzzle widget gets focus, and the gallery is tried only when no puzzle is valid.
            // With no valid widget of either kind, the selection is left unchanged.
            if (!(IsCurrentSelectionValid()))
            {
                IEnumerable<UnlockablePuzzleWidget> puzzles = transform.GetComponentsInChildren<UnlockablePuzzleWidget>()
                    .Where(widget => IsValidSelection(widget.gameObject));
                if (puzzles.Any())
                {
                    UnlockablePuzzleWidget pw = puzzles.First();
                    if (pw != null)
                    {
                        pw.Button.Select();
                    }
                }
                else
                {
                    IEnumerable<ArtGalleryWidget> gallery = transform.GetComponentsInChildren<ArtGalleryWidget>()
                        .Where(widget => IsValidSelection(widget.gameObject));
                    if (gallery.Any())
                    {
                        ArtGalleryWidget aw = gallery.First();
                        if (aw != null)
                        {
                            aw.Button.Select();
                        }
                    }
                }
            }
        }
    }
}
