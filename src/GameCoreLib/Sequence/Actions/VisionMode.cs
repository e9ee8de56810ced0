/*
 * Selects what a VisionAction's Start does with the vision system.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public enum VisionMode
    {
        Preview,
        Start,
        Stop
    }
}
