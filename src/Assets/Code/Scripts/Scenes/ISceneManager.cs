/*
 * Looks up a spawn position by id, optionally filtered by a selector, and clears or sets the
 * active context, each returning a job.
 */
using System;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes
{
    public interface ISceneManager
    {
        SpawnPosition FindSpawnPosition(string id, Func<SpawnPosition, bool> selector = null);

        IJob Clear();

        IJob SetActiveContext(IContextProvider context, string tag);
    }
}
