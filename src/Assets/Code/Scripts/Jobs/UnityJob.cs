using System;
using System.Collections;
using System.Threading;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs
{
    /// <summary>
    /// This job executes in the main thread and allows running of IEnumerators as part of the job
    /// </summary>
    public class UnityJob : Job
    {
        public UnityJob()
        {
        }

        /// <summary>
        /// Enqueues a unity coroutine to the background thread. This coroutine will execute in the main Unity thread.
        /// </summary>
        /// <param name="operation">Operation.</param>
        public void AddCoroutine(uint jobPhase, IEnumerator operation)
        {
            base.AddBackgroundTask(jobPhase, () =>
            {
                var jobSystem = GameCoreLib.ServiceLocator.GetService<GameCoreLib.Jobs.IJobSystem>();
                var coroutine = GameCoreLib.ServiceLocator.GetService<ICoroutineRoot>();

                var wait = new ManualResetEvent(false);

                jobSystem.RunInMainThread(() =>
                {
                    coroutine.RunAsync(RunAsync(operation, wait));
                });

                wait.WaitOne();
            });
        }

        /// <summary>
        /// Updates the progress.
        /// </summary>
        /// <param name="progress">Progress.</param>
        public void SetProgress(float progress)
        {
            _progress = progress;
        }

        private IEnumerator RunAsync(IEnumerator op, ManualResetEvent wait)
        {
            while (op.MoveNext())
            {
                yield return op.Current;
            }

            wait.Set();
        }
    }
}
