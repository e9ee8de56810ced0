using GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Moves the object to where the animation starts, then plays it.
    public class MoveAndPlayAction : SeqAction
    {
        public MoveAndPlayAction()
        {
            MaxSpeedNormalized = 1f;
        }

        public string SceneObjectId { get; set; }

        public string AnimationName { get; set; }

        public MoveType UsedMoveType { get; set; }

        public float MaxSpeedNormalized { get; set; }
    }
}
