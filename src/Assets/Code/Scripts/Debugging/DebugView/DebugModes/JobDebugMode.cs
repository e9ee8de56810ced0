/*
 * Non-blocking debug mode that prints the .NET thread pool's limits and current availability,
 * followed by the job utility's own debug text.
 */
using System.Threading;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.DebugView.DebugModes
{
    public class JobDebugMode : global::Assets.Code.Scripts.DebugView.AbstractDebugMode
    {
        public JobDebugMode()
        {
        }

        public override string Description
        {
            get { return "Prints the status of all active jobs"; }
        }

        public override string Name
        {
            get { return "Jobs"; }
        }

        public override int Priority
        {
            get { return 15; }
        }
        public override bool BlockInput { get { return false; } }

        public override void PrintContent()
        {
            int maxWorkerThreads;
            int maxCompletionPortThreads;
            // The maximums are the pool's upper bounds for worker threads and I/O completion
            // threads.
            ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxCompletionPortThreads);

            int availWorker;
            int availablieCompletionPortThreads;
            // The available counts are the maximums minus the threads in use, so a max of 16 with
            // 13 available means 3 are busy.
            ThreadPool.GetAvailableThreads(out availWorker, out availablieCompletionPortThreads);
      
            GUILayout.Label("MaxWorkerThreads: " + maxWorkerThreads + " MaxCompletionPortThreads: " + maxCompletionPortThreads);
            GUILayout.Label("AvailableWorker: " + availWorker + " AvailablieCompletionPortThreads: " + availablieCompletionPortThreads);

            // The job utility's debug text is printed unchanged as a single label.
            GUILayout.Label(JobUtil.GetJobDebugInfo());
        }
    }
}
