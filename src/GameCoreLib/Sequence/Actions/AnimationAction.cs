/*
 * Carries a scene object, an animation name and a ForcePlayback flag; it adds no behavior of its
 * own.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class AnimationAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string AnimationName { get; set; }

        public bool ForcePlayback { get; set; }
    }
}
