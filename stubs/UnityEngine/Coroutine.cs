// Stand-in for the Unity engine: coroutines and what they may yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitingFor;
        internal bool _done;
        internal bool _stopped;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until; }
        }
    }

    /// <summary>
    /// Unity's AsyncOperation also has a completed event and a priority, which this stub lacks, so
    /// code can only poll isDone or yield the operation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public AsyncOperation()
        {
            allowSceneActivation = true;
            PlayerLoop.PendingOperations.Add(this);
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : (allowSceneActivation ? 0f : 0.9f); }
        }

        public bool allowSceneActivation { get; set; }

        // Called once a frame until done; the engine's loads finish on the frame after they were asked for.
        internal virtual bool TryComplete()
        {
            if (!allowSceneActivation)
            {
                return false;
            }
            Complete();
            return true;
        }

        internal virtual void Complete()
        {
            _isDone = true;
        }
    }
}
