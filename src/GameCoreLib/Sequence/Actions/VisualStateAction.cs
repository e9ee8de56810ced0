/*
 * Carries a scene object, a visual state name and a ForcePlayback flag.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class VisualStateAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string VisualStateName { get; set; }

        public bool ForcePlayback { get; set; }
    }
}
