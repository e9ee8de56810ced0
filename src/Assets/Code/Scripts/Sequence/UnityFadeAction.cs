/*
 * Fades the screen to black or back to clear through the screen fader service, using the action's
 * fade time and time-scale setting.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityFadeAction : FadeAction
    {
        protected override void Start()
        {
            if (FadeOut)
            {
                ServiceLocator.GetService<IScreenFader>().FadeToColor(Color.black, FadeTime, IgnoreTimeScale, OnFinish);
            }
            else
            {
                ServiceLocator.GetService<IScreenFader>().FadeToClear(FadeTime, IgnoreTimeScale, OnFinish);
            }
        }

        private void OnFinish(bool successful)
        {
            // The action is finished whatever the fader reports, so a fade that was not successful
            // still lets the sequence go on.
            Done = true;
        }
    }
}
