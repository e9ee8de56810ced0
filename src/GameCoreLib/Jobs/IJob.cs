/*
 * A named unit of work with run state and progress; Execute starts it and Complete raises
 * OnComplete.
 */
using System;

namespace GalsaNia.GameCoreLib.Jobs
{
    public interface IJob : IAsyncOp
    {
        string Name { get; set; }

        bool IsDone { get; }

        bool IsRunning { get; }

        bool MayExecute { get; set; }

        float Progress { get; }

        event Action OnComplete;

        void Execute();

        void Complete();
    }
}
