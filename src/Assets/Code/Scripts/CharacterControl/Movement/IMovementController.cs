/*
 * Advances a CharacterVisualState by a time step, reports a bool result and can be aborted.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public interface IMovementController
    {
        float ConstrainToNavMeshFactor { get; set; }

        bool UpdateState(CharacterVisualState state, float deltaTime);

        void Abort();
    }
}
