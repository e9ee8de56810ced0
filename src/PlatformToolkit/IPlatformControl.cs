/*
 * Callbacks from the platform toolkit into the game. They cover logging, notices that the toolkit
 * is initialized or its data updated, notifications to show or remove, and changes such as reset,
 * suspension, constraint and controller selection.
 */
using GalsaNia.PlatformToolkit.Notifications;

namespace GalsaNia.PlatformToolkit
{
    public interface IPlatformControl
    {
        void Log(string msg);

        void ToolkitInitialized();

        void ToolkitDataUpdated();

        void ShowNotification(NotificationChannel channel, Notification notification);

        void RemoveNotification(NotificationChannel channel, Notification notification);

        void ResetGame();

        void Suspending();

        void SuspensionResumed();

        void Constraining();

        void ConstrainedResumed();

        void ControllerSelected(int selectedControllerIndex);
    }
}
