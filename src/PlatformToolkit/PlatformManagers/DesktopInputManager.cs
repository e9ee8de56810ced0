/*
 * Desktop input manager whose HasSelectedController is always true.
 */
namespace GalsaNia.PlatformToolkit.PlatformManagers
{
    public class DesktopInputManager : AbstractInputManager
    {
        public override bool HasSelectedController
        {
            get { return true; }
        }
    }
}
