/*
 * Carries a scene object id and a target id, nothing more.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class PlaceRandomAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string TargetId { get; set; }
    }
}
