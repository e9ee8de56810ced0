/*
 * Start resets the elapsed time and hands the component of Text to the spoken-text view. Update
 * then adds each frame's time until the total reaches Delay.
 */
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Views;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Speaks a text, shown in the spoken-text view; done when the speech is over and Delay seconds have passed.
    public class SpeechAction : SeqAction
    {
        private float _elapsed;

        public SpeechAction()
        {
            Text = new AssetRef<ISpokenTextComponent>(string.Empty);
        }

        public AssetRef<ISpokenTextComponent> Text { get; set; }

        public float Delay { get; set; }

        protected override void Start()
        {
            _elapsed = 0f;
            var view = ServiceLocator.GetService<ISpokenTextView>();
            // Without a registered view or a resolved component nothing is shown, but the timer
            // still runs.
            if (view != null && Text.Component != null)
            {
                view.ShowSpokenText(Text.Component);
            }
        }

        public override void Update(float dt)
        {
            _elapsed += dt;
            // With Delay 0 the action is done on its first Update; with Delay 1.5 and 0.5-second
            // frames it is done on the third (0.5, 1.0, 1.5).
            if (_elapsed >= Delay)
            {
                Done = true;
            }
        }
    }
}
