// Stand-in for the Unity engine: ExecuteEvents, sends a UI event to the handlers on a GameObject.
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
    internal static class ExecuteEvents
    {
        // Calls the handler on every component of the target that implements it and is active and enabled.
        public static bool Execute<T>(GameObject target, Action<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            var handlers = target.GetComponents<Component>().Where(ShouldSendTo<T>).Cast<T>().ToList();
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        private static bool ShouldSendTo<T>(Component component)
        {
            if (!(component is T))
            {
                return false;
            }
            var behaviour = component as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }
    }
}
