/*
 * Style class for layout groups. After the six inherited size floats, it adds a Padding rect of
 * zeros and a float Spacing, unlike the grid's Vector2 Spacing. A copy adds nothing and reads
 * through Parent.
 */
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class LayoutGroupStyleClass : LayoutElementStyleClass
    {
        public LayoutGroupStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            RectStyleProperty padding = new RectStyleProperty();
            padding.name = "Padding";
            RectProperties.Add(padding);

            FloatStyleProperty spacing = new FloatStyleProperty();
            spacing.name = "Spacing";
            FloatProperties.Add(spacing);
        }

        public LayoutGroupStyleClass(StyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
    }
}
