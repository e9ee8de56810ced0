/*
 * A saved game state to start from: a context tag, the current contexts, a reference to the active
 * player, the camera id and played time, plus Initialize and Activate steps.
 */
using System;
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IGameSnapshot
    {
        string ContextTag { get; }

        IEnumerable<IContextProvider> CurrentContexts { get; }

        AssetRef<IContextReciever> ActivePlayer { get; set; }

        string ActiveCameraId { get; }

        TimeSpan PlayedTime { get; }

        void Initialize();

        void Activate();
    }
}
