/*
 * Wraps one keyboard key as a digital input. It polls Unity's legacy Input class on every property
 * read, so nothing is cached and each result reflects the current frame. Activated and Deactivated
 * are true only in the frame the key goes down or up, while Active stays true as long as it is
 * held. Value maps held to 1 (or -1 when inverted) and released to 0.
 */
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class KeyCodeInput : AbstractInput
    {
        public KeyCode KeyCode { get; private set; }
        public bool Inverted { get; private set; }

        /// <summary>
        /// The inverted flag also picks the DigitalInverting type, which tells consumers that Value
        /// goes negative instead of positive.
        /// </summary>
        public KeyCodeInput(AbstractInputProvider provider, KeyCode keyCode, bool inverted) : base(provider, inverted ? AbstractInputType.DigitalInverting : AbstractInputType.Digital)
        {
            KeyCode = keyCode;
            Inverted = inverted;
        }

        public override bool Activated
        {
            get { return UnityEngine.Input.GetKeyDown(KeyCode); }
        }
        public override bool Active
        {
            get { return UnityEngine.Input.GetKey(KeyCode); }
        }
        public override float Value
        {
            get { return Active ? (Inverted ? -1f : 1f) : 0f; }
        }
        public override bool Deactivated
        {
            get { return UnityEngine.Input.GetKeyUp(KeyCode); }
        }
        public override string ShortName
        {
            // For example, an inverted Space key is labelled "Space-".
            get { return KeyCode.ToString() + (Inverted ? "-" : string.Empty); }
        }
        public override Sprite Sprite
        {
            get
            {
                return ConsoleControllerGlyphs.GetKeyboardGlyph(KeyCode, null);
            }
        }
        public override Sprite GetSpriteVariant(string variantName)
        {
            return ConsoleControllerGlyphs.GetKeyboardGlyph(KeyCode, variantName);
        }
    }
}
