/*
 * Execute marks the job running and makes the first Tick; later Ticks move it on, and only Tick
 * sets IsDone, once no task is open. Complete raises OnComplete and clears IsRunning. Progress
 * comes from a provider when one is set, otherwise from the share of finished tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GalsaNia.GameCoreLib.Jobs
{
    // A job runs its tasks phase by phase, lowest phase first: main tasks on the main thread, background tasks on
    // threads of their own, sub-jobs until they are done. A phase begins when every task of the ones before it ended.
    public class Job : IJob, IAsyncOp
    {
        protected float _progress;
        private readonly List<Task> _tasks = new List<Task>();
        /// <summary>
        /// When set, it replaces every other progress rule, including the 1 reported once done.
        /// </summary>
        private Func<float> _progressProvider;
        private volatile bool _isDone;

        private enum TaskKind
        {
            Main,
            Background,
            SubJob
        }

        private class Task
        {
            public uint Phase;
            public TaskKind Kind;
            public Action Action;
            public IJob SubJob;
            /// <summary>
            /// Stops a task from starting twice, since Tick revisits an unfinished phase on every
            /// call.
            /// </summary>
            public bool Started;
            /// <summary>
            /// volatile because background threads set it while Tick reads it.
            /// </summary>
            public volatile bool Finished;
        }

        public Job()
        {
            MayExecute = true;
        }

        public string Name { get; set; }

        public bool IsDone
        {
            get { return _isDone; }
        }

        public bool IsRunning { get; private set; }

        public bool MayExecute { get; set; }

        public float Progress
        {
            get
            {
                if (_progressProvider != null)
                {
                    return _progressProvider();
                }
                if (_isDone)
                {
                    return 1f;
                }
                lock (_tasks)
                {
                    // Example: 2 of 5 tasks finished gives 0.4; with _progress at 0.5 it reports
                    // 0.5; a job with no tasks reports 0 until done.
                    var finished = _tasks.Count == 0 ? 0f : (float)_tasks.Count(t => t.Finished) / _tasks.Count;
                    return Math.Max(_progress, finished);
                }
            }
        }

        public event Action OnComplete;

        public void AddMainTask(uint phase, Action task)
        {
            Add(new Task { Phase = phase, Kind = TaskKind.Main, Action = task });
        }

        public void AddBackgroundTask(uint phase, Action task)
        {
            Add(new Task { Phase = phase, Kind = TaskKind.Background, Action = task });
        }

        public void AddSubJob(uint phase, IJob job)
        {
            JobSystem.Adopt(job);
            Add(new Task { Phase = phase, Kind = TaskKind.SubJob, SubJob = job });
        }

        public void SetProgressProvider(Func<float> provider)
        {
            _progressProvider = provider;
        }

        public virtual void Execute()
        {
            IsRunning = true;
            // Because this Tick runs phase after phase, a job of only main tasks is already done
            // when Execute returns.
            Tick();
        }

        public virtual void Complete()
        {
            // Complete leaves IsDone alone; that flag comes only from Tick.
            if (OnComplete != null)
            {
                OnComplete();
            }
            IsRunning = false;
        }

        private void Add(Task task)
        {
            lock (_tasks)
            {
                _tasks.Add(task);
            }
        }

        // Moves the job on; the job system calls it on the main thread once a frame.
        internal void Tick()
        {
            while (true)
            {
                List<Task> phase;
                lock (_tasks)
                {
                    // Tasks added meanwhile show up on the next pass, even with a phase lower than
                    // the one just run.
                    var open = _tasks.Where(t => !t.Finished).ToList();
                    if (open.Count == 0)
                    {
                        _isDone = true;
                        return;
                    }
                    var current = open.Min(t => t.Phase);
                    phase = open.Where(t => t.Phase == current).ToList();
                }
                foreach (var task in phase)
                {
                    Run(task);
                }
                // Example: phase 0 main, 1 background, 2 main: the first Tick runs 0, starts 1 and
                // returns; a later Tick finds 1 finished and runs 2.
                if (phase.Any(t => !t.Finished))
                {
                    return;
                }
            }
        }

        private void Run(Task task)
        {
            if (!task.Started)
            {
                task.Started = true;
                if (task.Kind == TaskKind.Main)
                {
                    Guarded(task.Action);
                    task.Finished = true;
                }
                else if (task.Kind == TaskKind.Background)
                {
                    // Each background task gets its own thread, named after the job, and is marked
                    // finished when its action returns or throws.
                    var thread = new Thread(() =>
                    {
                        Guarded(task.Action);
                        task.Finished = true;
                    });
                    thread.IsBackground = true;
                    thread.Name = Name;
                    thread.Start();
                }
            }
            // A sub-job is checked on every Tick until JobSystem.Advance returns true; then
            // TryComplete runs and the task counts as finished.
            if (task.Kind == TaskKind.SubJob && !task.Finished && JobSystem.Advance(task.SubJob))
            {
                JobSystem.TryComplete(task.SubJob);
                task.Finished = true;
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so a failed task still ends its phase and later
        /// phases run.
        /// </summary>
        private void Guarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Logger.Log("Task of job '" + Name + "' failed: " + e);
            }
        }
    }
}
