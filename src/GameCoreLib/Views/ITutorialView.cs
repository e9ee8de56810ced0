/*
 * Contract for the view that sets the tutorial's text and its image, given by id.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Views
{
    public interface ITutorialView
    {
        void SetTutorialText(ITextComponent text);

        void SetTutorialImage(string imageId);
    }
}
