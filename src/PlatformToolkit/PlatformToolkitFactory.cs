/*
 * Builds the platform toolkit; this is always the desktop one, so its DRM check and exception
 * apply.
 */
using GalsaNia.PlatformToolkit.PlatformManagers;

namespace GalsaNia.PlatformToolkit
{
    public static class PlatformToolkitFactory
    {
        public static AbstractPlatformToolkit BuildToolkit(IPlatformControl control, PlatformSettings settings)
        {
            return new DesktopPlatformToolkit(control, settings);
        }
    }
}
