/*
 * Defines a style class for selectable UI controls that starts with color-tint settings: four
 * state colors, a color multiplier and a fade duration. Building one from a name adds these six
 * properties. Building one from an existing class leaves its contents to the base copy
 * constructor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class SelectableStyleClass : StyleClass
    {
        public SelectableStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            AddColorTint();
        }

        /// <summary>
        /// Does not call AddColorTint, so no tint entries are added here; the result holds whatever
        /// the base copy constructor brings across from copy.
        /// </summary>
        public SelectableStyleClass(StyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
        
        
        /// <summary>
        /// Appends straight to ColorProperties and FloatProperties without assigning values, so
        /// each entry keeps its type's default; the names match the keys AddSelectableProperties
        /// registers.
        /// </summary>
        private void AddColorTint()
        {
            ColorStyleProperty normalColor = new ColorStyleProperty();
            normalColor.name = "NormalColor";
            ColorProperties.Add(normalColor);

            ColorStyleProperty highlightedColor = new ColorStyleProperty();
            highlightedColor.name = "HighlightedColor";
            ColorProperties.Add(highlightedColor);

            ColorStyleProperty pressedColor = new ColorStyleProperty();
            pressedColor.name = "PressedColor";
            ColorProperties.Add(pressedColor);

            ColorStyleProperty disabledColor = new ColorStyleProperty();
            disabledColor.name = "DisabledColor";
            ColorProperties.Add(disabledColor);

            FloatStyleProperty colorMultiplier = new FloatStyleProperty();
            colorMultiplier.name = "ColorMultiplier";
            FloatProperties.Add(colorMultiplier);

            FloatStyleProperty fadeDuration = new FloatStyleProperty();
            fadeDuration.name = "FadeDuration";
            FloatProperties.Add(fadeDuration);
        }

    }
}
