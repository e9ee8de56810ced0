/*
 * Typed publish and subscribe: Subscribe returns a token for Unsubscribe, while UnsubscribeAll
 * removes by subscriber.
 */
using System;

namespace GalsaNia.GameCoreLib
{
    public interface IMessageBus
    {
        Guid Subscribe<T>(Action<T> handler);

        Guid Subscribe<T>(Action<T> handler, Func<T, bool> filter);

        void Unsubscribe<T>(Guid token);

        void UnsubscribeAll(object subscriber);

        void Publish<T>(T message);
    }
}
