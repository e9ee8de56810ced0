/*
 * Holds the sprite sets for Xbox, PlayStation, mouse and keyboard glyphs on one scene component,
 * and exposes them through static lookups used by the input classes. Awake registers the component
 * as the shared instance, and every lookup returns null until that has happened. Controller
 * lookups pick the Xbox or PlayStation set by glyph type and return null for None or any other
 * value.
 */
using UnityEngine;
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    /// <summary>
    /// Pairs one controller glyph type with the glyph set drawn for it.
    /// </summary>
    public class ControllerGlyphAssignment
    {
        public ControllerGlyphType Type;
        public ControllerGlyphs Glyphs;
    }

    public class ConsoleControllerGlyphs : MonoBehaviour
    {
        public ControllerGlyphs XBoxControllerGlyphs;
        public ControllerGlyphs PSControllerGlyphs;
        public MouseGlyphs MouseGlyphs;
        public KeyboardGlyphs KeyboardGlyphs;

        /// <summary>
        /// Static so that input objects can reach the glyphs without a scene reference; Awake
        /// assigns it.
        /// </summary>
        private static ConsoleControllerGlyphs Instance = null;

        private void Awake()
        {
            // A second component still replaces the first after the warning, so the most recently
            // awakened one wins.
            if (Instance != null && Instance != this)
            {
                Debug.LogWarning("Multiple ConsoleControllerGlyphs in scene. Please use only one ConsoleControllerGlyphs behaviour.");
            }

            Instance = this;
        }

        public static Sprite GetMouseClickGlyph(int mouseButton, string variantName)
        {
            if (Instance == null)
                return null;
            // Only button 0 (left click) and button 1 (right click) have glyphs; any other index
            // gives null.
            switch (mouseButton)
            {
                case 0:
                    return Instance.MouseGlyphs.GetMouseGlyph(MouseInputButton.LeftClick, variantName);
                case 1:
                    return Instance.MouseGlyphs.GetMouseGlyph(MouseInputButton.RightClick, variantName);
                default:
                    return null;
            }
        }

        public static Sprite GetKeyboardGlyph(KeyCode keycode, string variantName)
        {
            if (Instance == null)
                return null;
            return Instance.KeyboardGlyphs.GetKeyboardGlyph(keycode, variantName);
        }
        
        public static Sprite GetButtonSprite(ControllerGlyphType type, GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.ControllerInputButton button, string variantName = null)
        {
            if (Instance == null)
                return null;
            switch (type)
            {
                case ControllerGlyphType.None:
                    return null;
                case ControllerGlyphType.XBox:
                    return Instance.XBoxControllerGlyphs.GetButtonSprite(button, variantName);
                case ControllerGlyphType.Playstation:
                    return Instance.PSControllerGlyphs.GetButtonSprite(button, variantName);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike the button lookup, the axis lookup takes no variant name.
        /// </summary>
        public static Sprite GetAxisSprite(ControllerGlyphType type, GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.ControllerInputAxis axis)
        {
            if (Instance == null)
                return null;
            switch (type)
            {
                case ControllerGlyphType.None:
                    return null;
                case ControllerGlyphType.XBox:
                    return Instance.XBoxControllerGlyphs.GetAxisSprite(axis);
                case ControllerGlyphType.Playstation:
                    return Instance.PSControllerGlyphs.GetAxisSprite(axis);
                default:
                    return null;
            }
        }
    }
}
