/*
 * Names the kinds of notification; StorageFull is the only one.
 */
namespace GalsaNia.PlatformToolkit.Notifications
{
    public enum NotificationType
    {
        StorageFull
    }
}
