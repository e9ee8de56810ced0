/*
 * The hand an IkGrabAction moves, left or right.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public enum IkEffector
    {
        LeftHand,
        RightHand
    }
}
