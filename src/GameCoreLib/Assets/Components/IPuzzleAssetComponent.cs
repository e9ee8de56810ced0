/*
 * A puzzle's representation with a settable solved flag and a call that shows it, optionally
 * locked.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IPuzzleAssetComponent : IAssetRepresentationComponent
    {
        bool Solved { get; set; }

        void ShowPuzzle(bool lockPuzzle);
    }
}
