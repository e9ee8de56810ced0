/*
 * Carries a message string and the id of a scene object.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class SceneObjectMessageAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public string Message { get; set; }
    }
}
