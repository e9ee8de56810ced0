using UnityEngine;
using UnityEngine.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    /// <summary>
    /// This is just a on/off switch for UI elements in respect to Vive/Rift.
    /// </summary>
    public class OnlyVR : MonoBehaviour
    {
        public void SetVREnabled(bool enabled)
        {
            gameObject.SetActive(enabled);
        }
    }
}
