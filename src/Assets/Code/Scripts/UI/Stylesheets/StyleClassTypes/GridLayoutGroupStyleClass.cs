/*
 * Style class for a grid layout. On top of the six size floats from LayoutElementStyleClass, it
 * adds a Padding rect and the Vector2 properties CellSize and Spacing, all starting at zero. The
 * copy constructor adds nothing, so a copy reads these values from its source.
 */
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class GridLayoutGroupStyleClass : LayoutElementStyleClass
    {
        public GridLayoutGroupStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            RectStyleProperty padding = new RectStyleProperty();
            padding.name = "Padding";
            RectProperties.Add(padding);

            Vector2StyleProperty cellsize = new Vector2StyleProperty();
            cellsize.name = "CellSize";
            Vector2Properties.Add(cellsize);

            Vector2StyleProperty spacing = new Vector2StyleProperty();
            spacing.name = "Spacing";
            Vector2Properties.Add(spacing);
        }

        public GridLayoutGroupStyleClass(StyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
    }
}
