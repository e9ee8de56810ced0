/*
 * Handle that GameCoreRoot.Initialize returns; its worker thread sets progress, the done flag and
 * any exception while callers poll.
 */
using System;

namespace GalsaNia.GameCoreLib
{
    public class InitializationOp : IAsyncOp
    {
        /// <summary>
        /// volatile, so a polling thread sees the worker's latest writes.
        /// </summary>
        private volatile bool _isDone;
        private volatile float _progress;

        public bool IsDone
        {
            get { return _isDone; }
            internal set { _isDone = value; }
        }

        public float Progress
        {
            get { return _progress; }
            internal set { _progress = value; }
        }

        public Exception Exception { get; internal set; }
    }
}
