/*
 * Carries only a scene object id and adds no behavior to SeqAction.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class ResetClothAction : SeqAction
    {
        public string SceneObjectId { get; set; }
    }
}
