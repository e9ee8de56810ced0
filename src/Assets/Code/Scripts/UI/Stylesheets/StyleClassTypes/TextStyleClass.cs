/*
 * Style class for text. A name-built instance starts with FontSize 10, a black FontColor,
 * LineSpacing 1 and a Font object property. Each of these has a different type, so each lands in a
 * different list, and GetStyleProperties returns them in the order FontSize, FontColor,
 * LineSpacing, Font. The copy constructor accepts only a TextStyleClass and adds nothing.
 */
using UnityEngine;
namespace Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class TextStyleClass : StyleClass
    {
        public TextStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            IntStyleProperty fontSize = new IntStyleProperty();
            fontSize.name = "FontSize";
            fontSize.value = 10;
            IntProperties.Add(fontSize);

            ColorStyleProperty fontColor = new ColorStyleProperty();
            fontColor.name = "FontColor";
            fontColor.value = Color.black;
            ColorProperties.Add(fontColor);

            FloatStyleProperty lineSpacing = new FloatStyleProperty();
            lineSpacing.name = "LineSpacing";
            lineSpacing.value = 1f;
            FloatProperties.Add(lineSpacing);

            ObjectStyleProperty font = new ObjectStyleProperty();
            font.name = "Font";
            ObjectProperties.Add(font);
        }

        public TextStyleClass(TextStyleClass copy, Stylesheet sheet)
            : base(copy, sheet) { }
    }
}
