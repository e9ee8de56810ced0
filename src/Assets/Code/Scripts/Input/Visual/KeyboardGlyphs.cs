/*
 * Maps Unity KeyCodes to key sprites. GetKeyboardGlyph first looks in the variant list whose Name
 * matches, then in the default Glyphs list, and returns null when neither has the key. Both
 * searches are linear, and the first match wins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    [System.Serializable]
    public class KeyboardGlyphVariant
    {
        public KeyCode Button;
        public Sprite Sprite;
    }

    [System.Serializable]
    public class KeyboardGlyphVariantList
    {
        public string Name;
        public List<KeyboardGlyphVariant> ButtonVariants;
    }

    public class KeyboardGlyphs : ScriptableObject
    {
        /// <summary>
        /// Default key-to-sprite pairs used when no variant entry matches; duplicate keys are
        /// allowed, but only the first one is ever returned.
        /// </summary>
        public List<KeyboardGlyphVariant> Glyphs = new List<KeyboardGlyphVariant>();
        public List<KeyboardGlyphVariantList> Variants = new List<KeyboardGlyphVariantList>();

        public Sprite GetKeyboardGlyph(KeyCode button, string variantName)
        {
            if (!string.IsNullOrEmpty(variantName))
            {
                foreach (var variantList in Variants)
                {
                    if (variantList.Name == variantName)
                    {
                        foreach (var variant in variantList.ButtonVariants)
                        {
                            if (button == variant.Button)
                            {
                                return variant.Sprite;
                            }
                        }
                    }
                }
            }

            foreach (var variant in Glyphs)
            {
                if (button == variant.Button)
                {
                    return variant.Sprite;
                }
            }

            // A key missing from both lists yields null, so callers must handle a missing sprite.
            return null;
        }
    }
}
