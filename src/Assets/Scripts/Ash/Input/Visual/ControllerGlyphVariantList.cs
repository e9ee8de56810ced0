/*
 * Serializable data that names a glyph variant and lists the sprite each controller button uses in
 * it, so Unity can serialize it inside a component or asset.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    [Serializable]
    public class ControllerButtonGlyphVariant
    {
        public ControllerInputButton Button;
        public Sprite Sprite;
    }

    [Serializable]
    public class ControllerGlyphVariantList
    {
        public string Name;
        public List<ControllerButtonGlyphVariant> ButtonVariants;
    }
}
