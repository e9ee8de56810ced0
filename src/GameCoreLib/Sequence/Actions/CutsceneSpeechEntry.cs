using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // A subtitle of a cutscene speech, shown from Start to Stop seconds into the speech.
    public class CutsceneSpeechEntry
    {
        public CutsceneSpeechEntry(AssetRef<ISpokenTextComponent> text, float start, float stop)
        {
            Text = text;
            Start = start;
            Stop = stop;
        }

        public AssetRef<ISpokenTextComponent> Text { get; private set; }

        public float Start { get; private set; }

        public float Stop { get; private set; }
    }
}
