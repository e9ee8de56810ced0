/*
 * Carries a scene object id and a collision radius for it.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class ChangeCharacterCollisionAction : SeqAction
    {
        public string SceneObjectId { get; set; }

        public float Radius { get; set; }
    }
}
