/*
 * Contract to add and remove Notifications, remove all matching a predicate, and add or remove
 * BlockCauses.
 */
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface INotificationManager
    {
        void AddNotification(Notification notification);

        void RemoveNotification(Notification notification);

        void RemoveAllNotifications(Func<Notification, bool> where);

        void AddBlockCause(BlockCause cause);

        void RemoveBlockCause(BlockCause cause);
    }
}
