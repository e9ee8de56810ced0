/*
 * Names the choices a notification can offer; Ok is the only one.
 */
namespace GalsaNia.PlatformToolkit.Notifications
{
    public enum NotificationOptions
    {
        Ok
    }
}
