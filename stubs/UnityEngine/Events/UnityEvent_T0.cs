// Stand-in for the Unity engine: UnityEvent<T0>, an event with one argument that calls its listeners in order.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in PrepareInvoke())
            {
                call(arg0);
            }
        }
    }
}
