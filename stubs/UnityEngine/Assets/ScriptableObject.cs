// Stand-in for the Unity engine: ScriptableObject, a data asset that gets Awake and OnEnable when it is created or loaded.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return Create(type, null);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        // Creates the instance, lets fill set its serialized fields (as loading an asset does), then calls Awake and OnEnable.
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + (type == null ? "(null)" : type.Name) + " couldn't be created. The script class needs to derive from ScriptableObject.");
                return null;
            }
            if (type.IsAbstract || type.IsGenericTypeDefinition)
            {
                Debug.LogError("Instance of " + type.Name + " couldn't be created because it is an abstract or generic class.");
                return null;
            }
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            if (fill != null)
            {
                fill(instance);
            }
            Call(instance, "Awake");
            Call(instance, "OnEnable");
            return instance;
        }

        // For PlayerLoop.DestroyNow: Unity calls OnDisable and OnDestroy when a ScriptableObject is destroyed.
        internal void CallDestroyMessages()
        {
            Call(this, "OnDisable");
            Call(this, "OnDestroy");
        }

        private static void Call(ScriptableObject instance, string methodName)
        {
            var method = PlayerLoop.FindMethod(instance.GetType(), methodName, 0);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(instance, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
