/*
 * Carries the fade direction, the fade time and a time-scale flag.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class FadeAction : SeqAction
    {
        public bool FadeOut { get; set; }

        public float FadeTime { get; set; }

        public bool IgnoreTimeScale { get; set; }
    }
}
