// Stand-in for the Unity engine: the player loop. RunFrame advances one frame; the host and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> PendingOperations = new List<AsyncOperation>();
        private static readonly List<WeakReference<Object>> _assets = new List<WeakReference<Object>>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static float _fixedAccumulator;

        public static bool QuitRequested { get; internal set; }

        public static event Action OnGUI;

        private class WaitUntilTime
        {
            public float Time;
        }

        // A coroutine that yielded null goes on in the next frame, not in the one it yielded in.
        private class WaitNextFrame
        {
            public int Frame;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            foreach (var operation in PendingOperations.ToArray())
            {
                if (operation.TryComplete())
                {
                    PendingOperations.Remove(operation);
                }
            }
            CallStart();
            _fixedAccumulator += Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Physics.Step();
                ResumeCoroutines(w => w is WaitForFixedUpdate);
            }
            CallAll("Update");
            foreach (var component in Components.Where(c => c._enabledCalled && !(c is MonoBehaviour)).ToArray())
            {
                if (component._enabledCalled)
                {
                    Guard(component.EngineUpdate);
                }
            }
            ResumeCoroutines(IsDueInUpdate);
            CallAll("LateUpdate");
            ProcessDestroyQueue();
            if (OnGUI != null)
            {
                OnGUI();
            }
            // OnGUI runs once a frame here; Unity calls it once for each GUI event, usually
            // several times a frame.
            CallAll("OnGUI");
            ResumeCoroutines(w => w is WaitForEndOfFrame);
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        // Takes everything out of the world, as a fresh start of the player would; for the tests.
        public static void Reset()
        {
            foreach (var go in GameObjects.Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            AssetBundle.UnloadAll();
            GameObjects.Clear();
            Components.Clear();
            Coroutines.Clear();
            PendingOperations.Clear();
            _destroyQueue.Clear();
            _fixedAccumulator = 0f;
            QuitRequested = false;
            OnGUI = null;
            Time.Reset();
            Input.Reset();
            AudioSettings.Reset();
            Screen.Reset();
            SceneManagement.SceneManager.Reset();
        }

        internal static void Register(GameObject go)
        {
            GameObjects.Add(go);
        }

        internal static void Register(Component component)
        {
            Components.Add(component);
            Activate(component);
        }

        internal static void RegisterAsset(Object asset)
        {
            if (_assets.Count > 0 && (_assets.Count & (_assets.Count - 1)) == 0)
            {
                _assets.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || o._destroyed; });
            }
            _assets.Add(new WeakReference<Object>(asset));
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                return GameObjects.Where(g => !g._destroyed && (includeInactive || g.activeInHierarchy)).Cast<Object>().ToList();
            }
            var found = Components.Where(c => !c._destroyed && type.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy)).Cast<Object>().ToList();
            foreach (var reference in _assets.ToArray())
            {
                Object asset;
                if (reference.TryGetTarget(out asset) && !asset._destroyed && type.IsInstanceOfType(asset))
                {
                    found.Add(asset);
                }
            }
            return found;
        }

        internal static List<GameObject> ActiveObjects(GameObject root)
        {
            return root.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
        }

        internal static void ActivationChanged(GameObject root, List<GameObject> activeBefore)
        {
            foreach (var go in root.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray())
            {
                var wasActive = activeBefore.Contains(go);
                var isActive = go.activeInHierarchy;
                if (isActive && !wasActive)
                {
                    foreach (var component in go._components.ToArray())
                    {
                        Activate(component);
                    }
                }
                else if (wasActive && !isActive)
                {
                    foreach (var component in go._components.ToArray())
                    {
                        Deactivate(component);
                        var behaviour = component as MonoBehaviour;
                        if (behaviour != null)
                        {
                            StopCoroutines(behaviour);
                        }
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour.IsEnabled)
            {
                Activate(behaviour);
            }
            else
            {
                Deactivate(behaviour);
            }
        }

        private static void Activate(Component component)
        {
            if (component._destroyed || component.gameObject == null || !component.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!component._awoken)
            {
                component._awoken = true;
                Call(component, "Awake");
            }
            if (!component._destroyed && component.gameObject.activeInHierarchy && component.IsEnabled && !component._enabledCalled)
            {
                component._enabledCalled = true;
                Call(component, "OnEnable");
            }
        }

        private static void Deactivate(Component component)
        {
            if (component._enabledCalled)
            {
                component._enabledCalled = false;
                Call(component, "OnDisable");
            }
        }

        private static void CallStart()
        {
            foreach (var component in Components.Where(c => c._enabledCalled && !c._started).ToArray())
            {
                if (!component._enabledCalled || component._started)
                {
                    continue;
                }
                component._started = true;
                var behaviour = component as MonoBehaviour;
                var method = behaviour == null ? null : FindMethod(component.GetType(), "Start", 0);
                if (method == null)
                {
                    continue;
                }
                var result = Invoke(method, component, null);
                var routine = result as IEnumerator;
                if (routine != null && behaviour.gameObject.activeInHierarchy)
                {
                    StartCoroutine(behaviour, routine, null);
                }
            }
        }

        private static void CallAll(string methodName)
        {
            foreach (var component in Components.Where(c => c._started && c._enabledCalled && c is MonoBehaviour).ToArray())
            {
                if (component._enabledCalled && !component._destroyed)
                {
                    Call(component, methodName);
                }
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Call(Component component, string methodName)
        {
            if (!(component is MonoBehaviour))
            {
                return;
            }
            var method = FindMethod(component.GetType(), methodName, 0);
            if (method != null)
            {
                Invoke(method, component, null);
            }
        }

        private static object Invoke(MethodInfo method, object target, object[] arguments)
        {
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return null;
        }

        internal static MethodInfo FindMethod(Type type, string methodName, int parameterCount)
        {
            Dictionary<string, MethodInfo> methods;
            if (!_methods.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                _methods[type] = methods;
            }
            var key = methodName + "/" + parameterCount;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
                }
                methods[key] = method;
            }
            return method;
        }

        internal static bool SendMessage(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            var received = false;
            foreach (var component in go._components.OfType<MonoBehaviour>().ToArray())
            {
                var method = FindMethod(component.GetType(), methodName, 1) ?? FindMethod(component.GetType(), methodName, 0);
                if (method != null)
                {
                    received = true;
                    Invoke(method, component, method.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            return received;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { _owner = owner, _routine = routine, _methodName = methodName };
            coroutine._stack.Push(routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines.Where(c => c._owner == owner))
            {
                coroutine._stopped = true;
            }
        }

        private static bool IsDueInUpdate(object waitingFor)
        {
            var next = waitingFor as WaitNextFrame;
            if (next != null)
            {
                return Time.frameCount > next.Frame;
            }
            var wait = waitingFor as WaitUntilTime;
            if (wait != null)
            {
                return Time.time >= wait.Time;
            }
            var coroutine = waitingFor as Coroutine;
            if (coroutine != null)
            {
                return coroutine._done;
            }
            var operation = waitingFor as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            return false;
        }

        private static void ResumeCoroutines(Func<object, bool> due)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine._stopped || coroutine._done || coroutine._owner._destroyed)
                {
                    Coroutines.Remove(coroutine);
                    coroutine._done = true;
                }
                else if (due(coroutine._waitingFor))
                {
                    Step(coroutine);
                }
            }
        }

        private static void Step(Coroutine coroutine)
        {
            while (true)
            {
                if (coroutine._stopped || coroutine._owner._destroyed)
                {
                    Finish(coroutine);
                    return;
                }
                var top = coroutine._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (!moved)
                {
                    coroutine._stack.Pop();
                    if (coroutine._stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                var nested = current as IEnumerator;
                if (nested != null)
                {
                    coroutine._stack.Push(nested);
                    continue;
                }
                var seconds = current as WaitForSeconds;
                var waitedCoroutine = current as Coroutine;
                if (waitedCoroutine != null && waitedCoroutine._done)
                {
                    continue;
                }
                if (seconds != null)
                {
                    coroutine._waitingFor = new WaitUntilTime { Time = Time.time + seconds._seconds };
                }
                else if (current is YieldInstruction)
                {
                    coroutine._waitingFor = current;
                }
                else
                {
                    coroutine._waitingFor = new WaitNextFrame { Frame = Time.frameCount };
                }
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine._done = true;
            Coroutines.Remove(coroutine);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue()
        {
            foreach (var entry in _destroyQueue.Where(e => e.Value <= Time.time).ToArray())
            {
                _destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                var parent = go.transform._parent;
                var objects = go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
                foreach (var member in objects)
                {
                    foreach (var c in member._components.ToArray())
                    {
                        Deactivate(c);
                    }
                }
                foreach (var member in objects)
                {
                    foreach (var c in member._components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    member._destroyed = true;
                    GameObjects.Remove(member);
                }
                if (parent != null)
                {
                    parent._children.Remove(go.transform);
                }
            }
            else if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                    return;
                }
                Deactivate(component);
                DestroyComponent(component);
                component.gameObject._components.Remove(component);
            }
            else
            {
                var scriptable = obj as ScriptableObject;
                if (scriptable != null)
                {
                    scriptable.CallDestroyMessages();
                }
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                StopCoroutines(behaviour);
                if (component._awoken)
                {
                    Call(component, "OnDestroy");
                }
            }
            component._destroyed = true;
            Components.Remove(component);
        }
    }
}
