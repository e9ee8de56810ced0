/*
 * Carries the ids of a scene object and a target.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class PlaceAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }
    }
}
