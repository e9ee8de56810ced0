/*
 * Contract for the view that redraws one questlog entry or all of them.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Views
{
    public interface IQuestlogView
    {
        void UpdateEntry(IQuestlogEntryComponent entry);

        void UpdateAllEntries();
    }
}
