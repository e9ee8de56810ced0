using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    /// <summary>
    /// This class handles the display of a savegame in the options menu, or an empty placeholder.
    /// </summary>
    public class SavegameWidget : MonoBehaviour
    {
        /// <summary>
        /// The label where the tiel is displayed.
        /// </summary>
        public Text TitleLabel;

        /// <summary>
        /// The label where the date is displayed.
        /// </summary>
        public Text DateLabel;

        /// <summary>
        /// The label where the playtime until the save is displayed.
        /// </summary>
        public Text PlayedLabel;

        /// <summary>
        /// The image where the screenshot is displayed.
        /// </summary>
        public RawImage ScreenshotImage;

        /// <summary>
        /// The savegame item this widget is displaying, or null if the widget is used as placeholder.
        /// </summary>
        public SavegameItem Item
        {
            get
            {
                return _item;
            }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    _dirty = true;
                }
            }
        }
        public string Title
        {
            get
            {
                return TitleLabel.text;
            }
            set
            {
                TitleLabel.text = value;
            }
        }

        public string Date
        {
            get
            {
                return DateLabel.text;
            }
            set
            {
                DateLabel.text = value;
            }
        }

        public string Played
        {
            get
            {
                return PlayedLabel.text;
            }
            set
            {
                PlayedLabel.text = value;
            }
        }


        private SavegameItem _item;

        /// <summary>
        /// States if the item has changed since the last time we updated ourselfes.
        /// This is not trigger by Unitys update event, because of performance reasons.
        /// </summary>
        private bool _dirty = false;

        /// <summary>
        /// The itmes last modification date since last update.
        /// </summary>
        private DateTime _lastModification;

        /// <summary>
        /// Initialize this widget by clearing all labels and disabling ourselves.
        /// </summary>
        public void InitWidget()
        {
            gameObject.SetActive(false);
            Title = "No item";
            Date = string.Empty;
            Played = string.Empty;
            ScreenshotImage.texture = null;
            ScreenshotImage.enabled = false;
        }

        /// <summary>
        /// Update our view widget if we are dirty.
        /// </summary>
        public void UpdateWidget()
        {
            if (Item != null && Item.LastModification != _lastModification) {
                _dirty = true;
            }

            if (_dirty) {
                if (Item != null)
                {
                    Title = Item.Name;
                    Date = Item.LastModification.ToString();
                    Played = string.Format((Item.PlayedTime.Days > 0 ? "{0}.{1:D2}:{2:D2}:{3:D2}" : "{1:D2}:{2:D2}:{3:D2}"), Item.PlayedTime.Days, Item.PlayedTime.Hours, Item.PlayedTime.Minutes, Item.PlayedTime.Seconds);
                    ScreenshotImage.texture = Item.ScreenshotTexture;
                    ScreenshotImage.enabled = true;
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                    Title = "No item";
                    Date = string.Empty;
                    Played = string.Empty;
                    ScreenshotImage.texture = null;
                    ScreenshotImage.enabled = false;
                }

                _dirty = false;

                if (Item != null) {
                    _lastModification = Item.LastModification;
                }
            }
        }
    }
}
