/*
 * Contract for the view that shows a spoken text and removes it again.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Views
{
    public interface ISpokenTextView
    {
        void ShowSpokenText(ISpokenTextComponent text);

        void RemoveSpokenText(ISpokenTextComponent text);
    }
}
