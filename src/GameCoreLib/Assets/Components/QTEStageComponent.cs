/*
 * Reads a QTE stage's settings from its owner's properties on every access. Enums match by name
 * ignoring case and numbers parse with the invariant culture. Every missing or unparsable value
 * falls back to a fixed default.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class QTEStageComponent : AssetComponent, IQTEStageComponent
    {
        public QTEType Type
        {
            // A missing or unknown type name gives SinglePress.
            get { return GetEnum("Type", QTEType.SinglePress); }
        }

        public QTEInput Input
        {
            // A missing or unknown input name gives QTEA, and the same fallback gives Normal for
            // Difficulty.
            get { return GetEnum("Input", QTEInput.QTEA); }
        }

        public QTEStageDifficulty Difficulty
        {
            get { return GetEnum("Difficulty", QTEStageDifficulty.Normal); }
        }

        public float PreferredDuration
        {
            // Returns 0 when missing or not an invariant float; for example, "1,5" fails to parse
            // and gives 0.
            get { return GetFloat("PreferredDuration"); }
        }

        public bool CanFail
        {
            get { return GetBool("CanFail"); }
        }

        public bool DecreaseProgress
        {
            get { return GetBool("DecreaseProgress"); }
        }

        public IEnumerable<AssetRef<IAssetComponent>> Actors
        {
            // Actors are comma-separated asset ids, typed only as IAssetComponent.
            get { return GetRefs<IAssetComponent>("Actors"); }
        }

        public bool CutsceneCameraActor
        {
            get { return GetBool("CutsceneCameraActor"); }
        }

        /// <summary>
        /// Text values default to an empty string rather than null.
        /// </summary>
        public string AnimationName
        {
            get { return Get("AnimationName", string.Empty); }
        }

        public string ScenePositionId
        {
            get { return Get("ScenePositionId", string.Empty); }
        }

        public string VisualState
        {
            get { return Get("VisualState", string.Empty); }
        }
    }
}
