/*
 * Lets game logic refresh one diary entry shown by the diary view.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Views
{
    public interface IDiaryView
    {
        void UpdateEntry(IDiaryEntryComponent entry);
    }
}
