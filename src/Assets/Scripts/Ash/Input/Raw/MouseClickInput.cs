/*
 * Wraps one mouse button index as a digital input. The index is passed straight to Unity's
 * GetMouseButton, GetMouseButtonDown and GetMouseButtonUp on every read. Value is 1 while the
 * button is held, -1 if inverted, and 0 otherwise. Sprites come from the shared
 * ConsoleControllerGlyphs instance.
 */
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class MouseClickInput : AbstractInput
    {
        public int MouseButton { get; private set; }
        public bool Inverted { get; private set; }

        public MouseClickInput(AbstractInputProvider provider, int mouseButton, bool inverted) : base(provider, inverted ? AbstractInputType.DigitalInverting : AbstractInputType.Digital)
        {
            MouseButton = mouseButton;
            Inverted = inverted;
        }

        public override bool Activated
        {
            get { return UnityEngine.Input.GetMouseButtonDown(MouseButton); }
        }
        public override bool Active
        {
            get { return UnityEngine.Input.GetMouseButton(MouseButton); }
        }
        public override float Value
        {
            get { return Active ? (Inverted ? -1f : 1f) : 0f; }
        }
        public override bool Deactivated
        {
            get { return UnityEngine.Input.GetMouseButtonUp(MouseButton); }
        }
        public override string ShortName
        {
            // Button 1 inverted gives "Mouse1-".
            get { return "Mouse" + MouseButton + (Inverted ? "-" : string.Empty); }
        }
        public override Sprite Sprite
        {
            get
            {
                // Only indices 0 and 1 have glyphs in the lookup, so any other button yields a
                // null sprite.
                return ConsoleControllerGlyphs.GetMouseClickGlyph(MouseButton, null);
            }
        }
        public override Sprite GetSpriteVariant(string variantName)
        {
            return ConsoleControllerGlyphs.GetMouseClickGlyph(MouseButton, variantName);
        }
    }
}
