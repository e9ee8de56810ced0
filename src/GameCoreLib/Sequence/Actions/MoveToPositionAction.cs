/*
 * Carries a scene object, target, move type, speed cap and message tag. The constructor sets the
 * cap to 1 and WaitForComplete to true until they are set otherwise.
 */
using GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class MoveToPositionAction : SeqAction
    {
        public MoveToPositionAction()
        {
            MaxSpeedNormalized = 1f;
            WaitForComplete = true;
        }

        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }

        public MoveType UsedMoveType { get; set; }

        public float MaxSpeedNormalized { get; set; }

        public bool WaitForComplete { get; set; }

        public string MessageTag { get; set; }
    }
}
