/*
 * Carries the scene object, animation, move type and speed cap for the move. MaxSpeedNormalized
 * starts at 1, and UsedMoveType starts at Undefined, its zero value.
 */
using GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Moves the object to where the animation starts.
    public class MoveToAnimoAction : SeqAction
    {
        public MoveToAnimoAction()
        {
            MaxSpeedNormalized = 1f;
        }

        public string SceneObjectId { get; set; }

        public string AnimationName { get; set; }

        public MoveType UsedMoveType { get; set; }

        public float MaxSpeedNormalized { get; set; }
    }
}
