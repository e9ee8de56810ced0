/*
 * Carries a scene object, a move type and a speed cap. The cap starts at 1 unless it is set.
 */
using GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class MovementRestrictionAction : SeqAction
    {
        public MovementRestrictionAction()
        {
            MaxSpeedNormalized = 1f;
        }

        public string SceneObjectId { get; set; }

        public MoveType UsedMoveType { get; set; }

        public float MaxSpeedNormalized { get; set; }
    }
}
