/*
 * Holds mouse button sprites with optional named override lists. GetMouseGlyph returns the first
 * matching entry from a variant list whose Name matches, and otherwise uses the LeftClick or
 * RightClick fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    [System.Serializable]
    public class MouseGlyphVariant
    {
        public MouseInputButton Button;
        public Sprite Sprite;
    }

    [System.Serializable]
    public class MouseGlyphVariantList
    {
        public string Name;
        public List<MouseGlyphVariant> ButtonVariants;
    }

    public class MouseGlyphs : ScriptableObject
    {
        public Sprite LeftClick;
        public Sprite RightClick;
        public List<MouseGlyphVariantList> Variants = new List<MouseGlyphVariantList>();

        public Sprite GetMouseGlyph(MouseInputButton button, string variantName)
        {
            // A null or empty name skips the overrides; a matching entry returns its Sprite even
            // when it is null.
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

            // Fallback when the variant search found nothing.
            switch (button)
            {
                case MouseInputButton.LeftClick:
                    return LeftClick;
                case MouseInputButton.RightClick:
                    return RightClick;
                default:
                    // Thrown for any MouseInputButton value other than LeftClick and RightClick.
                    throw new NotImplementedException();
            }
        }
    }
}
