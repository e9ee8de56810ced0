/*
 * Carries a scene object, a visibility mode and a Persistant flag, which starts as true.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class VisibilityAction : SeqAction
    {
        public VisibilityAction()
        {
            Persistant = true;
        }

        public string SceneObjectId { get; set; }

        public VisibilityMode Visibility { get; set; }

        public bool Persistant { get; set; }
    }
}
