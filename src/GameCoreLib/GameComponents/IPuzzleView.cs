/*
 * Shows a puzzle, optionally locked, and later closes it or marks it solved.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IPuzzleView
    {
        void SetShownPuzzle(IPuzzleAssetComponent puzzle, bool lockPuzzle);

        void ClosePuzzle();

        void SolvePuzzle();
    }
}
