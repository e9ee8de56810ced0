namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Places the object where the animation starts.
    public class PlaceAtAnimoAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string AnimationName { get; set; }
    }
}
