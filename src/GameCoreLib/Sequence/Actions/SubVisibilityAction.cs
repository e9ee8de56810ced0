/*
 * Carries a scene object, one of its sub-objects and a visibility mode.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class SubVisibilityAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string SubObjectId { get; set; }

        public VisibilityMode Visibility { get; set; }
    }
}
