/*
 * Starts controller rumble for Duration, turning the Intensity setting into a strength value, and
 * then runs the base Start.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityRumbleAction : RumbleAction
    {

        protected override void Start()
        {
            ServiceLocator.GetService<IInputManager>().Rumble(Duration, FloatIntensity);
            base.Start();
        }

        private float FloatIntensity
        {
            get
            {
                // High gives 1.0 and Medium 0.7; every other value, including any added later,
                // falls back to 0.3.
                switch (Intensity)
                {
                    case RumbleIntensity.High:
                        return 1f;
                    case RumbleIntensity.Medium:
                        return 0.7f;
                    default:
                        return 0.3f;
                }
            }
        }
    }
}
