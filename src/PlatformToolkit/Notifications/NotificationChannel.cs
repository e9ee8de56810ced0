/*
 * Names the channels notifications arrive on; Storage is the only one.
 */
namespace GalsaNia.PlatformToolkit.Notifications
{
    public enum NotificationChannel
    {
        Storage
    }
}
