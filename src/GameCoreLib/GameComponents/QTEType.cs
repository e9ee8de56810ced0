/*
 * Kinds of QTE stage; Button and LongButton share the values of SinglePress and SinglePressHold.
 */
namespace GalsaNia.GameCoreLib.GameComponents
{
    public enum QTEType
    {
        ButtonMash,
        SinglePress,
        SinglePressHold,
        Circle,
        Balancing,
        Pendulum,
        Button = SinglePress,
        LongButton = SinglePressHold
    }
}
