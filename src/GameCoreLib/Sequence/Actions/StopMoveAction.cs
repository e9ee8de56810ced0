/*
 * Carries only the id of a scene object.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class StopMoveAction : SeqAction
    {
        public string SceneObjectId { get; set; }
    }
}
