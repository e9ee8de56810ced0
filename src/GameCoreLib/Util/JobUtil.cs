/*
 * Builds a report with one line per job of the registered job system: name, state and progress.
 * Short notes stand in for no system or no jobs.
 */
using System.Text;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.GameCoreLib.Util
{
    public static class JobUtil
    {
        public static string GetJobDebugInfo()
        {
            // A registered IJobSystem that isn't the concrete JobSystem counts as no job system.
            var jobs = ServiceLocator.GetService<IJobSystem>() as JobSystem;
            if (jobs == null)
            {
                return "no job system";
            }
            var info = new StringBuilder();
            foreach (var job in jobs.Jobs)
            {
                // Running is checked before done; progress 0.25 prints as 25%.
                info.AppendLine(string.Format("{0} [{1}] {2:0%}", job.Name, job.IsRunning ? "running" : job.IsDone ? "done" : "waiting", job.Progress));
            }
            return info.Length == 0 ? "no jobs" : info.ToString();
        }
    }
}
