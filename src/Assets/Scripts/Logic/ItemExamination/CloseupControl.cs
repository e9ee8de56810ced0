/*
 * Keeps InCloseup and a movement blocker in step with the current context.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Attributes;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination
{
    [InstantiateOnLoad]
    public class CloseupControl : ICloseupControl
    {
        private IIngameInputManager _ingameInput;

        /// <summary>
        /// Subscribing here makes the handler run on every context change from construction on.
        /// </summary>
        public CloseupControl(IIngameInputManager ingameInput, IMessageBus messageBus)
        {
            _ingameInput = ingameInput;

            messageBus.Subscribe<CurrentContextChangedMessage>(OnContextChanged);
        }

        public bool InCloseup { get; set; }

        /// <summary>
        /// No provider, or one whose player can move, removes the blocker named Closeup; otherwise
        /// it is added. InCloseup is true whenever a provider exists, even if the player can still
        /// move.
        /// </summary>
        private void OnContextChanged(CurrentContextChangedMessage obj)
        {
            var provider = obj.NewContext.Owner.GetComponent<GameCoreLib.Assets.Components.ICloseupContextProvider>();
            if (provider == null || provider.PlayerMovable)
                _ingameInput.CharacterMovement.RemoveInputBlocker("Closeup");
            else
                _ingameInput.CharacterMovement.AddInputBlocker("Closeup");
            
            InCloseup = provider != null;
        }
    }
}
