/*
 * Style class holding three string properties, OnEnter, OnExit and OnPress, each starting with no
 * value. It has only the name-based constructor, so it offers no copy constructor of its own.
 */
namespace Assets.Code.Scripts.UI.Stylesheets.StyleClassTypes
{
    public class SoundStyleClass : StyleClass
    {
        public SoundStyleClass(string name, Stylesheet sheet)
            : base(name, sheet)
        {
            StringStyleProperty onEnter = new StringStyleProperty();
            onEnter.name = "OnEnter";
            StringProperties.Add(onEnter);

            StringStyleProperty onExit = new StringStyleProperty();
            onExit.name = "OnExit";
            StringProperties.Add(onExit);

            StringStyleProperty onPress = new StringStyleProperty();
            onPress.name = "OnPress";
            StringProperties.Add(onPress);
        }
    }
}
