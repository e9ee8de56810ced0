/*
 * Creates named jobs and queues actions for the main thread, returning a WaitHandle.
 */
using System;
using System.Threading;

namespace GalsaNia.GameCoreLib.Jobs
{
    public interface IJobSystem
    {
        T CreateJob<T>(string name) where T : IJob, new();

        WaitHandle RunInMainThread(Action action);
    }
}
