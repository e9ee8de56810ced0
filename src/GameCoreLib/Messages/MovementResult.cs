/*
 * Outcome codes of a movement; Succeeded shares the value 0 with Complete.
 */
namespace GalsaNia.GameCoreLib.Messages
{
    public enum MovementResult
    {
        Complete = 0,
        Abort = 1,
        Error = 2,
        Succeeded = Complete
    }
}
