/*
 * A contract exposing a single read-only boolean, InCloseup, to callers.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination
{
    public interface ICloseupControl
    {
        bool InCloseup { get; }
    }
}
