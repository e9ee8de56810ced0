/*
 * Contract for one stage of a QTE: its type, input, difficulty and preferred duration, whether it
 * can fail or lower progress, the actors taking part with a camera flag, and the animation, scene
 * position and visual state to use.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IQTEStageComponent : IAssetComponent
    {
        QTEType Type { get; }

        QTEInput Input { get; }

        QTEStageDifficulty Difficulty { get; }

        float PreferredDuration { get; }

        bool CanFail { get; }

        bool DecreaseProgress { get; }

        IEnumerable<AssetRef<IAssetComponent>> Actors { get; }

        bool CutsceneCameraActor { get; }

        string AnimationName { get; }

        string ScenePositionId { get; }

        string VisualState { get; }
    }
}
