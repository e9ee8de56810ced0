/*
 * Style class for an outline effect. A name-built instance starts with a black Outline.EffectColor
 * and an Outline.EffectDistance of zero; the Outline. prefix keeps these names distinct from the
 * shadow class's. The copy constructor accepts only another OutlineStyleClass and adds no
 * properties.
 */
using Assets.Code.Scripts.UI.Stylesheets;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class OutlineStyleClass : StyleClass
    {
        public OutlineStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            
            ColorStyleProperty effectCol = new ColorStyleProperty();
            effectCol.name = "Outline.EffectColor";
            effectCol.value = Color.black;
            ColorProperties.Add(effectCol);

            Vector2StyleProperty fillColor = new Vector2StyleProperty();
            fillColor.name = "Outline.EffectDistance";
            fillColor.value = new Vector2(0, 0);
            Vector2Properties.Add(fillColor);
        }

        public OutlineStyleClass(OutlineStyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
    }
}
