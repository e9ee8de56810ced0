/*
 * Shows one localized text: on localization it sets the label to the string for LocaKey, with the
 * key itself as the fallback.
 */
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class IntroTextViewModel : ViewModel
    {
        public Text Label;
        public string LocaKey;

        public IntroTextViewModel()
        {
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            Label.text = Localize(LocaKey, LocaKey);
        }
    }
}
