/*
 * Shows a version string in a UI label and registers itself as IVersionView, with a null key, when
 * initialized. The label text is the only storage, so GetVersion returns whatever SetVersion last
 * wrote, or the label's initial text.
 */
using GalsaNia.GameCoreLib;
using UnityEngine.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    public class VersionView : ViewModel, IVersionView
    {
        public Text VersionLabel;

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            ServiceLocator.Instance.RegisterInstance<IVersionView>(null, this);
            base.Initialize(interfaceManager);
        }

        public void SetVersion(string version)
        {
            VersionLabel.text = version;
        }

        public string GetVersion()
        {
            return VersionLabel.text;
        }
    }
}
