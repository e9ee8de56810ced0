/*
 * Carries a rumble duration and a RumbleIntensity level.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class RumbleAction : SeqAction
    {
        public float Duration { get; set; }

        public RumbleIntensity Intensity { get; set; }
    }
}
