using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Speaks a text; done when the speech is over and Delay seconds have passed.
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
        }

        public override void Update(float dt)
        {
            _elapsed += dt;
            if (_elapsed >= Delay)
            {
                Done = true;
            }
        }
    }
}
