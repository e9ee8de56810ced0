using System;
using System.Collections;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs
{
    public class CoroutineJob : IJob, GameCoreLib.IAsyncOp
    {
        public IEnumerator Operation;

        public CoroutineJob()
        {
            MayExecute = true;
            IsDone = false;
            IsRunning = false;
        }

        /// <summary>
        /// Event that is fired after the task is completed.
        /// </summary>
        public event Action OnComplete;

        /// <summary>
        /// Start executing the task. Returns immediately.
        /// </summary>
        public void Execute()
        {
            IsRunning = true;

            var coroutine = GameCoreLib.ServiceLocator.GetService<ICoroutineRoot>();

            coroutine.RunAsync(RunAsync());
        }

        /// <summary>
        /// Signal that the job it compete
        /// </summary>
        public void Complete()
        {
            if (OnComplete != null)
                OnComplete();

            IsRunning = false;
        }

        private IEnumerator RunAsync()
        {
            while (Operation.MoveNext())
            {
                yield return Operation.Current;
            }

            IsDone = true;
        }

        #region Properties

        /// <summary>
        /// Friendly name of the task
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True when the task has completed executing.
        /// </summary>
        public bool IsDone { get; private set; }

        /// <summary>
        /// True if the job has been launched to execute
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// When false, Job will skip this task. By default true.
        /// Useful for conditionally including/excluding tasks at runtime.
        /// </summary>
        public bool MayExecute { get; set; }

        /// <summary>
        /// Progress of the task, [0...1]. 1 - done.
        /// </summary>
        public float Progress { get { return 0; } }

        #endregion
    }
}
