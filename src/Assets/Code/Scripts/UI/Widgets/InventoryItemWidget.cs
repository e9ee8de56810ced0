using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    /// <summary>
    /// Thin view: Name and Texture read and write straight through to NameLabel and
    /// PictureRawImage, so both must be assigned.
    /// </summary>
    public class InventoryItemWidget : MonoBehaviour
    {
        #region Member Variables
        /// <summary>
        /// The name label
        /// </summary>
        public Text NameLabel;
        /// <summary>
        /// The picture raw image
        /// </summary>
        public RawImage PictureRawImage;
        #endregion

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return NameLabel.text; }
            set { NameLabel.text = value; }
        }

        /// <summary>
        /// Gets or sets the texture.
        /// </summary>
        /// <value>
        /// The texture.
        /// </value>
        public Texture Texture
        {
            get { return PictureRawImage.texture; }
            set { PictureRawImage.texture = value; }
        }
    }
}
