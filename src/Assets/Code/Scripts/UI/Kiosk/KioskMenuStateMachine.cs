using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Kiosk
{
    // The menu of the fair demo: when the demo's logic ends the game (GameOver "EndGCDemo"),
    // the end screen is shown until the game is stopped or reset.
    public class KioskMenuStateMachine : MenuStateMachine
    {
        public KioskMenuStateMachine(ICoroutineRoot coroutineRoot, IMessageBus messageBus)
            : base(coroutineRoot, messageBus)
        {
        }

        protected override void InitStates()
        {
            base.InitStates();

            this.AddState("EndGCDemo");
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();

            this.AddTransition("Ingame", "EndGCDemo", "EndGCDemo");
        }

        protected override void InitStateHandlers()
        {
            base.InitStateHandlers();

            this.SetStateHandler("EndGCDemo", new ViewModelStateHandler("GameOver"));
        }
    }
}
