/*
 * Keeps a locked list of typed subscriptions. Publish picks those that match the message's runtime
 * type and calls each one's filter and handler outside the lock, on the publisher's thread. Remote
 * messages are republished on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.GameCoreLib
{
    public class MessageBus : IMessageBus, IRemoteMessageBus
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly IJobSystem _jobs;

        private class Subscription
        {
            public Guid Token;
            public Type MessageType;
            public Delegate Handler;
            public Func<object, bool> Accepts;
            public Action<object> Deliver;
        }

        public MessageBus(IJobSystem jobs)
        {
            _jobs = jobs;
        }

        public Guid Subscribe<T>(Action<T> handler)
        {
            return Subscribe(handler, null);
        }

        public Guid Subscribe<T>(Action<T> handler, Func<T, bool> filter)
        {
            var subscription = new Subscription
            {
                Token = Guid.NewGuid(),
                MessageType = typeof(T),
                Handler = handler,
                Accepts = message => filter == null || filter((T)message),
                Deliver = message => handler((T)message)
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        public void Unsubscribe<T>(Guid token)
        {
            lock (_subscriptions)
            {
                // The token must be removed with the same T it was subscribed with, or nothing is
                // removed.
                _subscriptions.RemoveAll(s => s.Token == token && s.MessageType == typeof(T));
            }
        }

        public void UnsubscribeAll(object subscriber)
        {
            lock (_subscriptions)
            {
                // Target is the instance the handler's method runs on; for a static method it is
                // null.
                _subscriptions.RemoveAll(s => s.Handler.Target == subscriber);
            }
        }

        public void Publish<T>(T message)
        {
            // A null message is dropped without reaching any handler.
            if (message == null)
            {
                return;
            }
            Subscription[] receivers;
            lock (_subscriptions)
            {
                // Matching uses the runtime type, so a Subscribe<IMessage> handler gets every
                // message.
                receivers = _subscriptions.Where(s => s.MessageType.IsInstanceOfType(message)).ToArray();
            }
            foreach (var subscription in receivers)
            {
                // A subscription that an earlier handler removed during this publish is skipped.
                lock (_subscriptions)
                {
                    if (!_subscriptions.Contains(subscription))
                    {
                        continue;
                    }
                }
                // The filter runs first; an exception from it or from the handler leaves Publish
                // and skips the remaining subscribers.
                if (subscription.Accepts(message))
                {
                    subscription.Deliver(message);
                }
            }
        }

        // A remote message arrives on the server's thread; the game's subscribers get it on the main thread.
        public void RecieveRemoteMessage(IMessage message)
        {
            // The WaitHandle is not waited on, so this returns before delivery; runtime-type
            // matching still reaches subscribers of the concrete message type.
            _jobs.RunInMainThread(() => Publish(message));
        }
    }
}
