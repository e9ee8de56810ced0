namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Switches to the camera director SceneObjectId and plays the animation on its scene object.
    public class CameraAnimationAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string AnimationName { get; set; }
    }
}
