/*
 * Tutorial overlay, registered as ITutorialView, with one text field and one controller-button
 * image. Setting text to null clears it and hides the whole view. Image ids are parsed as
 * ControllerInputButton names, and the sprite is looked up with the glyph type from GetGlyphType.
 * Parse failures are logged and leave the image hidden.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Views;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class TutorialViewModel : ViewModel, ITutorialView
    {
        public UnityEngine.UI.Text Text;
        public UnityEngine.UI.Image Image;

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            base.Initialize(interfaceManager);
            ServiceLocator.Instance.RegisterInstance<ITutorialView>(this);
        }

        public void SetTutorialText(ITextComponent text)
        {
            // A null component both empties the text and deactivates the overlay.
            if (text != null)
            {
                Text.text = text.Content;
                gameObject.SetActive(true);
            }
            else
            {
                Text.text = string.Empty;
                gameObject.SetActive(false);
            }
        }

        public void SetTutorialImage(string imageId)
        {
            Sprite sprite = null;
            if (!string.IsNullOrEmpty(imageId))
            {
                try
                {
                    // Enum.Parse is case-sensitive here and throws for names that are not defined.
                    // The catch turns that into a warning and leaves the sprite null.
                    ControllerInputButton button = (ControllerInputButton)Enum.Parse(typeof(ControllerInputButton), imageId);
                    sprite = ConsoleControllerGlyphs.GetButtonSprite(GetGlyphType(), button);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e.Message);
                }
            }
            Image.sprite = sprite;
            // The image object is active only when a sprite was found, so an empty or invalid id
            // hides it.
            Image.gameObject.SetActive(sprite != null);
        }

        private ControllerGlyphType GetGlyphType()
        {
            // Always returns None, so every sprite lookup uses that glyph type.
            return ControllerGlyphType.None;
        }
    }

}
