namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Moves the object's hand to the target within the first half of Duration, applies Result to the target,
    // then moves the hand to TargetPose within the second half.
    public class IkGrabAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }

        public float Duration { get; set; }

        public IkEffector Effector { get; set; }

        public string TargetPose { get; set; }

        public IkResult Result { get; set; }
    }
}
