/*
 * Contract extending ICameraManagerCore with CameraDirectors by id: the current one, all ids,
 * lookup, finding an id for a context, switching with optional blend, registering and
 * unregistering, an automatic-change flag and a cutscene reset.
 */
using System;
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    public interface ICameraManager : ICameraManagerCore
    {
        CameraDirector CurrentDirector { get; }

        IEnumerable<String> DirectorIds { get; }

        bool AutomaticCameraChange { get; set; }

        String FindCameraDirectorIdForContext(IContextProvider context);

        CameraDirector GetDirector(string directorId);

        void SwitchToDirector(string directorId, bool blend = false);

        void RegisterDirector(CameraDirector director);

        void UnregisterDirector(CameraDirector director);

        void ResetCutsceneCameraValues();
    }
}
