/*
 * Marks an object with a camera id and an active flag.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    public class CameraRegion : MonoBehaviour
    {
        public string CameraId;
        public bool Active = true;
    }
}
