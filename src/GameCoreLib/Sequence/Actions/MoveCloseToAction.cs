using GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Moves the object until it is within TargetDistance of the target.
    public class MoveCloseToAction : SeqAction
    {
        public MoveCloseToAction()
        {
            MaxSpeedNormalized = 1f;
        }

        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }

        public float TargetDistance { get; set; }

        public MoveType UsedMoveType { get; set; }

        public float MaxSpeedNormalized { get; set; }
    }
}
