// Stand-in for Rewired: HardwareJoystickMap, the asset naming a kind of joystick by its hardware GUID.
using UnityEngine;

namespace Rewired.Data.Mapping
{
    public class HardwareJoystickMap : ScriptableObject
    {
        [SerializeField]
        private string _controllerGuid = string.Empty;

        public System.Guid Guid
        {
            get
            {
                System.Guid guid;
                return System.Guid.TryParse(_controllerGuid, out guid) ? guid : System.Guid.Empty;
            }
        }
    }
}
