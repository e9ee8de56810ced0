/*
 * Contract exposing six InputLayer properties, for menu toggle, character movement, closeup camera
 * and three kinds of interaction, plus Initialize.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface IIngameInputManager
    {
        InputLayer MenuToggle { get; }
        InputLayer CharacterMovement { get; }
        InputLayer CloseupCameraMovement { get; }
        InputLayer IngameInteraction { get; }
        InputLayer DialogInteraction { get; }
        InputLayer QTEInteraction { get; }

        void Initialize();
    }
}
