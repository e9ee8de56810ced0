// Stand-in for the Unity engine: UnityEventBase, the list of runtime listeners a UnityEvent calls in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a copy made by Instantiate starts without them. The list knows the event
        // it belongs to, so that a copy which received the original's list by reference makes its own.
        [NonSerialized]
        private CallList _calls;

        private class CallList
        {
            public UnityEventBase Owner;
            public readonly List<Delegate> Calls = new List<Delegate>();
        }

        private List<Delegate> Calls
        {
            get
            {
                if (_calls == null || !ReferenceEquals(_calls.Owner, this))
                {
                    _calls = new CallList { Owner = this };
                }
                return _calls.Calls;
            }
        }

        internal void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        internal void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(c => c.Target == call.Target && c.Method == call.Method);
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        // The listeners of one Invoke, taken before any of them runs; a listener on a destroyed object is skipped.
        internal List<Delegate> PrepareInvoke()
        {
            var calls = new List<Delegate>();
            foreach (var call in Calls)
            {
                var target = call.Target as Object;
                if (ReferenceEquals(target, null) || target != null)
                {
                    calls.Add(call);
                }
            }
            return calls;
        }
    }
}
