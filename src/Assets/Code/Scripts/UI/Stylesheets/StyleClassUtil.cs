/*
 * Static helpers that register groups of named, typed style properties on a StyleClass, one group
 * per kind of UI component. Each helper calls AddProperty<T> with a name and gets the new property
 * back. Where a starting value matters, the helper assigns it on that returned object, and entries
 * it leaves alone keep their type's default. A caller applies whichever helpers fit the component
 * being styled.
 */
using Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes;
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets
{
    public static class StyleClassUtil
    {
        /// <summary>
        /// Text starts at size 10, black and line spacing 1; Font is registered but given no value
        /// here.
        /// </summary>
        public static void AddTextProperties(StyleClass styleClass)
        {
            var fontSize = styleClass.AddProperty<IntStyleProperty>("FontSize");
            fontSize.value = 10;

            var fontColor = styleClass.AddProperty<ColorStyleProperty>("FontColor");
            fontColor.value = Color.black;

            var lineSpacing = styleClass.AddProperty<FloatStyleProperty>("LineSpacing");
            lineSpacing.value = 1f;

            var font = styleClass.AddProperty<ObjectStyleProperty>("Font");
        }

        /// <summary>
        /// The Outline. prefix keeps these keys apart from the Shadow. keys, so both groups can be
        /// added to one class; the (0,0) distance means the effect starts with no offset.
        /// </summary>
        public static void AddOutlineProperties(StyleClass styleClass)
        {
            var effectCol = styleClass.AddProperty<ColorStyleProperty>("Outline.EffectColor");
            effectCol.value = Color.black;

            var fillColor = styleClass.AddProperty<Vector2StyleProperty>("Outline.EffectDistance");
            fillColor.value = new Vector2(0, 0);
        }

        /// <summary>
        /// Mirrors the outline group under a Shadow. prefix, again black with a (0,0) offset.
        /// </summary>
        public static void AddShadowProperties(StyleClass styleClass)
        {
            var effectCol = styleClass.AddProperty<ColorStyleProperty>("Shadow.EffectColor");
            effectCol.value = Color.black;

            var fillColor = styleClass.AddProperty<Vector2StyleProperty>("Shadow.EffectDistance");
            fillColor.value = new Vector2(0, 0);
        }

        /// <summary>
        /// Three string entries for enter, exit and press, none given a value.
        /// </summary>
        public static void AddSoundProperties(StyleClass styleClass)
        {
            var onEnter = styleClass.AddProperty<StringStyleProperty>("OnEnter");
            var onExit = styleClass.AddProperty<StringStyleProperty>("OnExit");
            var onPress = styleClass.AddProperty<StringStyleProperty>("OnPress");
        }


        /// <summary>
        /// Registers the same six tint keys SelectableStyleClass adds in its name constructor, but
        /// through AddProperty and with no values set.
        /// </summary>
        public static void AddSelectableProperties(StyleClass styleClass)
        {
            var normalColor = styleClass.AddProperty<ColorStyleProperty>("NormalColor");
            var highlightedColor = styleClass.AddProperty<ColorStyleProperty>("HighlightedColor");
            var pressedColor = styleClass.AddProperty<ColorStyleProperty>("PressedColor");
            var disabledColor = styleClass.AddProperty<ColorStyleProperty>("DisabledColor");
            var colorMultiplier = styleClass.AddProperty<FloatStyleProperty>("ColorMultiplier");
            var fadeDuration = styleClass.AddProperty<FloatStyleProperty>("FadeDuration");

        }

        /// <summary>
        /// Spacing here is a single float, whereas the grid helper registers Spacing as a Vector2
        /// with separate x and y gaps.
        /// </summary>
        public static void AddLayoutGroupProperties(StyleClass styleClass)
        {
            var padding = styleClass.AddProperty<RectStyleProperty>("Padding");
            var spacing = styleClass.AddProperty<FloatStyleProperty>("Spacing");
        }

        /// <summary>
        /// All six width and height settings start at 1 rather than the type default.
        /// </summary>
        public static void AddLayoutElemPropProperties(StyleClass styleClass)
        {
            var minWidth = styleClass.AddProperty<FloatStyleProperty>("MinWidth");
            minWidth.value = 1;

            var minHeight = styleClass.AddProperty<FloatStyleProperty>("MinHeight");
            minHeight.value = 1;

            var preferredWidth = styleClass.AddProperty<FloatStyleProperty>("PreferredWidth");
            preferredWidth.value = 1;

            var preferredHeight = styleClass.AddProperty<FloatStyleProperty>("PreferredHeight");
            preferredHeight.value = 1;

            var flexibleWidth = styleClass.AddProperty<FloatStyleProperty>("FlexibleWidth");
            flexibleWidth.value = 1;

            var flexibleHeight = styleClass.AddProperty<FloatStyleProperty>("FlexibleHeight");
            flexibleHeight.value = 1;
        }

        /// <summary>
        /// Scale starts at (1,1) via Vector2.one; Position and Size get no value.
        /// </summary>
        public static void AddRectTransform(StyleClass styleClass)
        {
            var position = styleClass.AddProperty<Vector2StyleProperty>("Position");
            var size = styleClass.AddProperty<Vector2StyleProperty>("Size");
            var scale = styleClass.AddProperty<Vector2StyleProperty>("Scale");
            scale.value = Vector2.one;
        }

        /// <summary>
        /// Padding is the same RectStyleProperty as in AddLayoutGroupProperties; cell size and
        /// spacing are both Vector2.
        /// </summary>
        public static void AddGridLayoutGroupProperties(StyleClass styleClass)
        {
            var padding = styleClass.AddProperty<RectStyleProperty>("Padding");
            var cellSize = styleClass.AddProperty<Vector2StyleProperty>("CellSize");
            var spacing = styleClass.AddProperty<Vector2StyleProperty>("Spacing");
        }
    }
}
