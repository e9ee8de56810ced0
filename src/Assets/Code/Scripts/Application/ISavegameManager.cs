/*
 * Contract for listing, creating, overwriting and deleting savegames and for tracking a pending
 * autosave and its countdown. CanCreateNewSavegame reports whether a new one may be made.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface ISavegameManager
    {
        IEnumerable<SavegameItem> Entries { get; }

        bool AutosavePending { get; }

        float TimeUntilAutosave { get; }

        bool CanCreateNewSavegame { get; }

        void CreateSavegame(string name = null);

        void CreateAutosave();

        void OverwriteSavegame(SavegameItem item);

        void DeleteSavegame(SavegameItem item);

        SavegameItem GetNewestSavegame();
    }
}
