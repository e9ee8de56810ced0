/*
 * Style class for layout sizes. A name-built instance gets six float properties: min, preferred
 * and flexible width and height, each starting at 1. The grid and layout group classes call this
 * constructor first and then add their own properties. The copy constructor adds none, so a copy
 * reads all six through its Parent until it overrides them.
 */
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class LayoutElementStyleClass : StyleClass
    {
        public LayoutElementStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            // Each default is a new object per instance, so no two classes share a property
            // object.
            FloatStyleProperty minWidth = new FloatStyleProperty();
            minWidth.name = "MinWidth";
            minWidth.value = 1;
            FloatProperties.Add(minWidth);

            FloatStyleProperty minHeight = new FloatStyleProperty();
            minHeight.name = "MinHeight";
            minHeight.value = 1;
            FloatProperties.Add(minHeight);

            FloatStyleProperty preferredWidth = new FloatStyleProperty();
            preferredWidth.name = "PreferredWidth";
            preferredWidth.value = 1;
            FloatProperties.Add(preferredWidth);

            FloatStyleProperty preferredHeight = new FloatStyleProperty();
            preferredHeight.name = "PreferredHeight";
            preferredHeight.value = 1;
            FloatProperties.Add(preferredHeight);

            FloatStyleProperty flexibleWidth = new FloatStyleProperty();
            flexibleWidth.name = "FlexibleWidth";
            flexibleWidth.value = 1;
            FloatProperties.Add(flexibleWidth);

            FloatStyleProperty flexibleHeight = new FloatStyleProperty();
            flexibleHeight.name = "FlexibleHeight";
            flexibleHeight.value = 1;
            FloatProperties.Add(flexibleHeight);

        }

        public LayoutElementStyleClass(StyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
    }
}
