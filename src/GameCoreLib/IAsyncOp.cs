/*
 * Pollable state of a long operation: a done flag and a progress value.
 */
namespace GalsaNia.GameCoreLib
{
    public interface IAsyncOp
    {
        bool IsDone { get; }

        float Progress { get; }
    }
}
