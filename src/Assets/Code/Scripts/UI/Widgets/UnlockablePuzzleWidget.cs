/*
 * Shows progress toward unlocking one puzzle and opens that puzzle when clicked. Setting
 * UnlockedPieces or Solved stores the value and refreshes the visuals at once. Start hooks up the
 * button and refreshes once so serialized values are shown. When unlocked pieces reach
 * NeededPieces, the button becomes interactable and the border grayscale drops to 0. Solved
 * separately drives the background grayscale.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class UnlockablePuzzleWidget : MonoBehaviour
    {
        public Text UnlockedPiecesLabel;
        public Button Button;
        public ShaderFloatPropertyChanger BackgroundGrayscale;
        public List<ShaderFloatPropertyChanger> BorderGrayscales = new List<ShaderFloatPropertyChanger>();
        public string PuzzleId = string.Empty;
        public int NeededPieces;
        private int _unlockedPieces;
        private bool _solved;

        public int UnlockedPieces
        {
            get { return _unlockedPieces; }
            set
            {
                _unlockedPieces = value;
                UpdateUnlockedPieces();
            }
        }

        public bool Solved
        {
            set
            {
                _solved = value;
                UpdateSolved();
            }
        }

        /// <summary>
        /// Looked up on every access by searching this object and its ancestors, so the widget must
        /// sit under an ExtrasScreenViewModel when it is clicked.
        /// </summary>
        private ExtrasScreenViewModel Extras
        {
            get { return GetComponentInParent<ExtrasScreenViewModel>(); }
        }

        private void Start()
        {
            Button.onClick.AddListener(OnClick);
            UpdateUnlockedPieces();
        }

        private void UpdateUnlockedPieces()
        {
            // For example, 3 unlocked of 5 needed shows "3/5", leaves the button disabled and sets
            // every border value to 1; at 5 or more, the button is enabled and the borders go to
            // 0.
            UnlockedPiecesLabel.text = _unlockedPieces + "/" + NeededPieces;
            Button.interactable = _unlockedPieces >= NeededPieces;

            foreach (ShaderFloatPropertyChanger property in BorderGrayscales)
            {
                if (_unlockedPieces >= NeededPieces)
                {
                    property.Value = 0;
                }
                else
                {
                    property.Value = 1;
                }
            }
        }

        private void UpdateSolved()
        {
            if (_solved)
            {
                BackgroundGrayscale.Value = 0;
            }
            else
            {
                BackgroundGrayscale.Value = 1;
            }
        }

        public void OnClick()
        {
            Extras.OpenPuzzle(PuzzleId);
        }
    }
}
