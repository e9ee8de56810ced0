/*
 * Contract for the view that shows dialog topics as choices and places them by alignment and
 * screen position.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Views
{
    public interface IDialogView
    {
        void ShowOptions(IEnumerable<IDialogTopicComponent> options);

        void SetDialogAlignment(DialogOptionAlignment alignment);

        void SetDialogPosition(float posX, float posY);
    }
}
