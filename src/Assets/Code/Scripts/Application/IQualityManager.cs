/*
 * Contract for handing a quality manager the camera object used for cutscenes.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface IQualityManager
    {
        void SetCutsceneCamera(GameObject instance);
    }
}
