namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Turns the object's look to the target (an empty TargetId releases it).
    public class FocusAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }

        public string TargetTag { get; set; }

        public bool TurnTo { get; set; }
    }
}
