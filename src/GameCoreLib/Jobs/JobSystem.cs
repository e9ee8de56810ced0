/*
 * Tracks jobs and moves them on once a frame on the thread that built the system, and runs actions
 * that other threads queue for that thread. Update first drains the queued actions and sets each
 * one's wait handle. Then, only if InitializationLock is free, it works on a copy of the job list:
 * it starts each job whose MayExecute allows it, ticks Job instances, and removes and completes
 * the jobs that have ended. Static weak tables record which jobs were started, completed or
 * adopted, so this code executes and completes a job at most once, even when a parent job drives
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GalsaNia.GameCoreLib.Jobs
{
    public class JobSystem : IJobSystem
    {
        /// <summary>
        /// Static and weak: a job's mark is shared by every JobSystem and disappears with the job,
        /// so finished jobs are not kept alive by these tables.
        /// </summary>
        private static readonly ConditionalWeakTable<IJob, object> _started = new ConditionalWeakTable<IJob, object>();
        private static readonly ConditionalWeakTable<IJob, object> _completed = new ConditionalWeakTable<IJob, object>();
        private static readonly ConditionalWeakTable<IJob, object> _adopted = new ConditionalWeakTable<IJob, object>();
        private readonly Thread _mainThread;
        /// <summary>
        /// Each action queued from another thread, paired with the event its caller may wait on;
        /// Update drains this queue.
        /// </summary>
        private readonly Queue<KeyValuePair<Action, ManualResetEvent>> _mainThreadActions = new Queue<KeyValuePair<Action, ManualResetEvent>>();
        private readonly List<IJob> _jobs = new List<IJob>();

        // Held while a service initializes on a worker thread: the jobs it creates start once it has set them up.
        internal readonly object InitializationLock = new object();

        public JobSystem()
        {
            // RunInMainThread runs an action inline only when it is called on this thread.
            _mainThread = Thread.CurrentThread;
        }

        public IEnumerable<IJob> Jobs
        {
            get
            {
                lock (_jobs)
                {
                    // Returns a copy, so callers can enumerate while other threads add or remove
                    // jobs.
                    return _jobs.ToArray();
                }
            }
        }

        public T CreateJob<T>(string name) where T : IJob, new()
        {
            var job = new T();
            job.Name = name;
            lock (_jobs)
            {
                // The lock is needed because CreateJob may be called from any thread; the job only
                // starts in a later Update, once its MayExecute is true.
                _jobs.Add(job);
            }
            return job;
        }

        public WaitHandle RunInMainThread(Action action)
        {
            // The handle is set after the action has run, even if it threw, because Run catches
            // the exception.
            var done = new ManualResetEvent(false);
            if (Thread.CurrentThread == _mainThread)
            {
                // On the main thread the action runs at once and the handle is already set, so a
                // main-thread caller that waits on it does not block forever.
                Run(action);
                done.Set();
                return done;
            }
            lock (_mainThreadActions)
            {
                _mainThreadActions.Enqueue(new KeyValuePair<Action, ManualResetEvent>(action, done));
            }
            return done;
        }

        // Called once a frame on the main thread.
        public void Update(float deltaTime)
        {
            // Each action is dequeued under the lock but run outside it, so an action may queue
            // further actions, and those run in this same loop.
            while (true)
            {
                KeyValuePair<Action, ManualResetEvent> next;
                lock (_mainThreadActions)
                {
                    if (_mainThreadActions.Count == 0)
                    {
                        break;
                    }
                    next = _mainThreadActions.Dequeue();
                }
                Run(next.Key);
                next.Value.Set();
            }

            // TryEnter, not Enter: while a worker holds InitializationLock, this frame skips the
            // jobs rather than blocking, but the queued actions above still run.
            if (Monitor.TryEnter(InitializationLock))
            {
                try
                {
                    AdvanceJobs();
                }
                finally
                {
                    Monitor.Exit(InitializationLock);
                }
            }
        }

        private void AdvanceJobs()
        {
            IJob[] jobs;
            lock (_jobs)
            {
                // Works on a snapshot; jobs created during Execute or Complete are picked up by
                // the next Update.
                jobs = _jobs.ToArray();
            }
            foreach (var job in jobs)
            {
                if (IsAdopted(job))
                {
                    lock (_jobs)
                    {
                        _jobs.Remove(job);
                    }
                    continue;
                }
                // False means the job is still waiting for MayExecute or still running, so it
                // stays in the list.
                if (!Advance(job))
                {
                    continue;
                }
                lock (_jobs)
                {
                    _jobs.Remove(job);
                }
                // A job whose Execute threw is removed here, but TryComplete calls Complete only
                // if the job reports IsDone.
                TryComplete(job);
            }
        }

        // A sub-job runs in its parent's phase: the parent starts and completes it, not the job system.
        internal static void Adopt(IJob job)
        {
            lock (_adopted)
            {
                object marker;
                // ConditionalWeakTable.Add throws on a duplicate key, so adopting a job twice must
                // be checked first.
                if (!_adopted.TryGetValue(job, out marker))
                {
                    _adopted.Add(job, job);
                }
            }
        }

        private static bool IsAdopted(IJob job)
        {
            lock (_adopted)
            {
                object marker;
                return _adopted.TryGetValue(job, out marker);
            }
        }

        // Starts the job if it wasn't, moves it on, and tells whether it has ended.
        internal static bool Advance(IJob job)
        {
            if (!TryStart(job))
            {
                // one that may not execute yet waits; one that failed to start has ended
                return job.MayExecute;
            }
            // Only Job instances are ticked; any other IJob has to set IsDone on its own.
            var composite = job as Job;
            if (composite != null)
            {
                composite.Tick();
            }
            return job.IsDone;
        }

        private static bool TryStart(IJob job)
        {
            // The check and the mark share one lock, so the main thread and a parent cannot both
            // start the same job.
            lock (_started)
            {
                object marker;
                if (_started.TryGetValue(job, out marker))
                {
                    return true;
                }
                if (!job.MayExecute)
                {
                    return false;
                }
                // The job is marked before Execute, so a job whose Execute throws is not retried.
                _started.Add(job, job);
            }
            try
            {
                // a job that its creator has launched already runs once
                if (!job.IsRunning)
                {
                    job.Execute();
                }
            }
            catch (Exception e)
            {
                Logger.Log("Job '" + job.Name + "' failed: " + e);
                return false;
            }
            return true;
        }

        internal static void TryComplete(IJob job)
        {
            lock (_completed)
            {
                object marker;
                // Complete runs at most once, and only after IsDone; it is called outside the
                // lock.
                if (_completed.TryGetValue(job, out marker) || !job.IsDone)
                {
                    return;
                }
                _completed.Add(job, job);
            }
            job.Complete();
        }

        private static void Run(Action action)
        {
            try
            {
                // Exceptions are logged, so one failing action neither stops the drain nor leaves
                // its handle unset.
                action();
            }
            catch (Exception e)
            {
                Logger.Log("Main thread action failed: " + e);
            }
        }
    }
}
