/*
 * Builds a GameCoreRoot directly from TestPlugin registrations, with no game data, and checks the
 * core services. These include constructor injection into singletons, initialization ordered by
 * MayInitialize, failures carried on the op, work sent from a worker thread to the frame loop, job
 * phases and sub-jobs, and message bus unsubscription. The constructor and Dispose reset the
 * PlayerLoop so each test starts from an empty loop. Frames.Until drives that loop until the op or
 * flag under test is done.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Framework
{
    public class GameCoreRootTests : IDisposable
    {
        /// <summary>
        /// The log is static so the nested First and Second can write to it. The constructor clears
        /// it before each test, since xUnit runs each test on a new instance.
        /// </summary>
        private static readonly List<string> Log = new List<string>();

        public GameCoreRootTests()
        {
            PlayerLoop.Reset();
            Log.Clear();
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        public class Store
        {
        }

        /// <summary>
        /// Each constructor parameter is filled from the services: the bus and job system come from
        /// the root, and the Store comes from its registration.
        /// </summary>
        public class Consumer
        {
            public Consumer(IMessageBus bus, IJobSystem jobs, Store store)
            {
                Bus = bus;
                Jobs = jobs;
                Store = store;
            }

            public IMessageBus Bus { get; private set; }

            public IJobSystem Jobs { get; private set; }

            public Store Store { get; private set; }
        }

        public class First : IInitializable
        {
            public bool IsInitialized { get; private set; }

            public bool MayInitialize
            {
                get { return true; }
            }

            public void Initialize()
            {
                // The 50 ms sleep makes First's initialization take real time, so Second has to
                // wait on MayInitialize instead of finishing alongside it.
                Thread.Sleep(50);
                Log.Add("first");
                IsInitialized = true;
            }
        }

        public class Second : IInitializable
        {
            private readonly First _first;

            public Second(First first)
            {
                _first = first;
            }

            public bool IsInitialized { get; private set; }

            /// <summary>
            /// Reads the flag of the First singleton that was injected, so Second may only
            /// initialize after that instance has finished.
            /// </summary>
            public bool MayInitialize
            {
                get { return _first.IsInitialized; }
            }

            public void Initialize()
            {
                Log.Add("second");
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Never reports itself initialized and throws from Initialize, so the op can only end
        /// through the exception.
        /// </summary>
        public class Failing : IInitializable
        {
            public bool IsInitialized
            {
                get { return false; }
            }

            public bool MayInitialize
            {
                get { return true; }
            }

            public void Initialize()
            {
                throw new InvalidOperationException("no data");
            }
        }

        [Fact]
        public void SingletonGetsTheServicesItsConstructorAsksFor()
        {
            GameCoreRoot.Create(new TestPlugin(services =>
            {
                services.RegisterSingleton<Store, Store>(string.Empty);
                services.RegisterSingleton<Consumer, Consumer>(string.Empty);
            }));

            var consumer = ServiceLocator.GetService<Consumer>();

            Assert.NotNull(consumer.Bus);
            Assert.Same(ServiceLocator.GetService<IJobSystem>(), consumer.Jobs);
            Assert.Same(ServiceLocator.GetService<Store>(), consumer.Store);
            Assert.Same(consumer, ServiceLocator.Instance.GetService<Consumer>());
            // IDisposable is never registered, and asking for it gives null rather than throwing.
            Assert.Null(ServiceLocator.GetService<IDisposable>());
        }

        [Fact]
        public void InitializableWaitsUntilItMayInitialize()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services =>
            {
                // Second is registered before First, so the "first, second" log shows that the
                // order follows MayInitialize, not the order of registration.
                services.RegisterSingleton<Second, Second>(string.Empty);
                services.RegisterSingleton<First, First>(string.Empty);
            }));

            // The cast gives access to IsDone and Exception on the op that Initialize returns.
            var op = (InitializationOp)root.Initialize();
            Frames.Until(() => op.IsDone);

            Assert.Null(op.Exception);
            Assert.Equal(new[] { "first", "second" }, Log);
        }

        [Fact]
        public void FailingInitializationEndsTheOpWithItsException()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services => services.RegisterSingleton<Failing, Failing>(string.Empty)));

            var op = (InitializationOp)root.Initialize();
            Frames.Until(() => op.IsDone);

            Assert.IsType<InvalidOperationException>(op.Exception);
        }

        [Fact]
        public void RunInMainThreadFromAWorkerIsServedByTheFrameLoop()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services => { }));
            root.Initialize();
            var jobs = ServiceLocator.GetService<IJobSystem>();
            var mainThread = Thread.CurrentThread;
            Thread ranOn = null;
            var served = false;

            // The worker blocks on the returned handle. Only frames run on this thread serve the
            // action, so Frames.Until both drives the loop and waits for served.
            var worker = new Thread(() =>
            {
                jobs.RunInMainThread(() => ranOn = Thread.CurrentThread).WaitOne();
                served = true;
            });
            worker.Start();
            Frames.Until(() => served);

            Assert.Same(mainThread, ranOn);
        }

        [Fact]
        public void JobRunsItsPhasesInOrderBeforeOnComplete()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services => { }));
            root.Initialize();
            var jobs = ServiceLocator.GetService<IJobSystem>();
            var order = new List<string>();
            // Tasks are added out of phase order. Phase 0 runs "main 0", phase 1 runs "background
            // 1" and the sub-job's "sub" in either order, and phase 2 runs "main 2" before
            // OnComplete. So indexes 1 and 2 hold the phase-1 entries, and indexes 3 and 4 hold
            // "main 2" and "complete".
            var job = jobs.CreateJob<Job>("phases");
            job.AddMainTask(2, () => order.Add("main 2"));
            job.AddBackgroundTask(1, () =>
            {
                Thread.Sleep(30);
                // The lock is needed because this task adds to the list from a background thread
                // while main-thread tasks add to it too.
                lock (order)
                {
                    order.Add("background 1");
                }
            });
            job.AddMainTask(0, () => order.Add("main 0"));
            var sub = jobs.CreateJob<Job>("sub");
            sub.AddMainTask(0, () => order.Add("sub"));
            job.AddSubJob(1, sub);
            job.OnComplete += () => order.Add("complete");

            Frames.Until(() => order.Contains("complete"));

            Assert.Equal("main 0", order[0]);
            Assert.Equal(new[] { "main 2", "complete" }, order.GetRange(3, 2));
            Assert.Contains("sub", order.GetRange(1, 2));
            Assert.True(job.IsDone);
        }

        [Fact]
        public void JobThatMayNotExecuteYetWaitsUntilItMay()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services => { }));
            root.Initialize();
            var ran = false;
            var job = ServiceLocator.GetService<IJobSystem>().CreateJob<Job>("waiting");
            job.MayExecute = false;
            job.AddMainTask(0, () => ran = true);
            // Three frames pass with MayExecute false, and the task has not run.
            Frames.Run(3);
            var ranEarly = ran;

            job.MayExecute = true;
            Frames.Until(() => job.IsDone);

            Assert.False(ranEarly);
            Assert.True(ran);
        }

        private class Listener
        {
            public readonly List<object> Received = new List<object>();

            public void OnInitialized(GameRootInitializedMessage message)
            {
                Received.Add(message.Sender);
            }
        }

        [Fact]
        public void MessageStopsReachingASubscriberAfterUnsubscribeAll()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services => { }));
            var bus = ServiceLocator.GetService<IMessageBus>();
            var listener = new Listener();
            // The handler is a method of the listener, and UnsubscribeAll is given the listener
            // object itself rather than the delegate.
            bus.Subscribe<GameRootInitializedMessage>(listener.OnInitialized);

            bus.Publish(new GameRootInitializedMessage(root));
            bus.UnsubscribeAll(listener);
            // The second message's sender is the test instance, so any delivery after
            // unsubscribing would show up as a second, different sender.
            bus.Publish(new GameRootInitializedMessage(this));

            Assert.Equal(new object[] { root }, listener.Received);
        }
    }
}
