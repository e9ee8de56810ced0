/*
 * Style class for a shadow effect. A name-built instance starts with a black Shadow.EffectColor
 * and a Shadow.EffectDistance of zero. The copy constructor takes an OutlineStyleClass as its
 * source; like the other copies, it adds no properties and reads values through that Parent.
 */
using Assets.Code.Scripts.UI.Stylesheets;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class ShadowStyleClass : StyleClass
    {
        public ShadowStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {

            ColorStyleProperty effectCol = new ColorStyleProperty();
            effectCol.name = "Shadow.EffectColor";
            effectCol.value = Color.black;
            ColorProperties.Add(effectCol);

            Vector2StyleProperty fillColor = new Vector2StyleProperty();
            fillColor.name = "Shadow.EffectDistance";
            fillColor.value = new Vector2(0, 0);
            Vector2Properties.Add(fillColor);
        }

        public ShadowStyleClass(OutlineStyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
    }
}
