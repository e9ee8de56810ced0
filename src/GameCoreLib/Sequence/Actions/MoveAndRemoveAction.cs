using GalsaNia.GameCoreLib.Sequence.Enums;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Moves the object to the target and hides it there, or once it has been out of sight for RemoveDelay seconds.
    public class MoveAndRemoveAction : SeqAction
    {
        public MoveAndRemoveAction()
        {
            MaxSpeedNormalized = 1f;
            WaitForComplete = true;
        }

        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }

        public MoveType UsedMoveType { get; set; }

        public float MaxSpeedNormalized { get; set; }

        public bool WaitForComplete { get; set; }

        public float RemoveDelay { get; set; }
    }
}
