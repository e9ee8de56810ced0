/*
 * Contract for showing an ingame popup of a given IngamePopupType, for a time defaulting to 5.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    public interface IIngamePopupView
    {
        void ShowIngamePopup(IngamePopupType type, float time = 5.0f);
    }
}
