using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class IngameInputManager : IIngameInputManager
    {
        private IInputManager _inputManager;

        public IngameInputManager(IInputManager inputManager)
        {
            _inputManager = inputManager;
        }

        public InputLayer MenuToggle { get; private set; }
        public InputLayer CharacterMovement { get; private set; }
        public InputLayer CloseupCameraMovement { get; private set; }
        public InputLayer IngameInteraction { get; private set; }
        public InputLayer DialogInteraction { get; private set; }
        public InputLayer QTEInteraction { get; private set; }

        // called by the user interface manager once the input footer has registered itself
        public void Initialize()
        {
            IInputFooter footer = ServiceLocator.GetService<IInputFooter>();

            // the menu toggles stay usable while menu screens are shown; the ingame layers below are blocked by them
            MenuToggle = new InputLayer("MenuToggle", InputLayerGroup.MenuToggle, true, _inputManager, footer, PassInputType.PassToNextLayer);

            CharacterMovement = new InputLayer("CharacterMovement", InputLayerGroup.Ingame, false, _inputManager, footer, PassInputType.PassToNextLayer);
            CloseupCameraMovement = new InputLayer("CloseupCameraMovement", InputLayerGroup.Ingame, false, _inputManager, footer, PassInputType.PassToNextLayer);
            IngameInteraction = new InputLayer("IngameInteraction", InputLayerGroup.Ingame, false, _inputManager, footer, PassInputType.PassToNextLayer);
            DialogInteraction = new InputLayer("DialogInteraction", InputLayerGroup.Ingame, false, _inputManager, footer, PassInputType.PassToNextLayer);

            // pushed while a QTE runs, taking the input from the other ingame layers
            QTEInteraction = new InputLayer("QTEInteraction", InputLayerGroup.Ingame, false, _inputManager, footer, PassInputType.KeepAllInput);

            CharacterMovement.Push();
            CloseupCameraMovement.Push();
            IngameInteraction.Push();
            DialogInteraction.Push();
            MenuToggle.Push();
        }
    }
}
