namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // What a grab does with its target once the hand has reached it.
    public enum IkResult
    {
        SetTargetInvisible,
        SetTargetVisible,
        AttachTargetToEffector,
        DetachTarget
    }
}
