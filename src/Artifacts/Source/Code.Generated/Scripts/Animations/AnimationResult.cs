/*
 * Three outcomes an AnimationCompleteCallback receives: Success, Failed or Aborted.
 */
namespace GalsaNia.Animations
{
    public enum AnimationResult
    {
        Success,
        Failed,
        Aborted
    }
}
