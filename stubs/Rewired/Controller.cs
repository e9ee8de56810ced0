// Stand-in for Rewired: Controller, a device whose element values the host or a test sets, polled once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        private static long _activityCounter;
        private readonly Dictionary<string, ElementState> _elements = new Dictionary<string, ElementState>();

        private class ElementState
        {
            public float Value;
            public float Before;
            public int ChangedFrame = -1;
        }

        internal Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }

        public int id { get; private set; }

        public string name { get; private set; }

        public ControllerType type { get; private set; }

        public bool isConnected { get; internal set; }

        internal long lastActivity { get; private set; }

        // Here an element is named by the action the controller map binds to it.
        internal void SetButton(string actionName, bool pressed)
        {
            SetAxis(actionName, pressed ? 1f : 0f);
        }

        internal void SetAxis(string actionName, float value)
        {
            ElementState state;
            if (!_elements.TryGetValue(actionName, out state))
            {
                state = new ElementState();
                _elements[actionName] = state;
            }
            if (state.ChangedFrame != Time.frameCount)
            {
                state.Before = state.Value;
                state.ChangedFrame = Time.frameCount;
            }
            // Values are clamped to [-1, 1] and held until set again; real Rewired reads them from
            // the device each frame.
            state.Value = Mathf.Clamp(value, -1f, 1f);
            if (value != 0f)
            {
                lastActivity = ++_activityCounter;
            }
        }

        // Rewired polls the devices as a frame begins: a value set during frame N, or after it, is read from frame N + 1 on.
        internal float GetValue(string actionName)
        {
            ElementState state;
            if (!_elements.TryGetValue(actionName, out state))
            {
                return 0f;
            }
            return Time.frameCount > state.ChangedFrame ? state.Value : state.Before;
        }

        internal float GetPreviousValue(string actionName)
        {
            ElementState state;
            if (!_elements.TryGetValue(actionName, out state))
            {
                return 0f;
            }
            return Time.frameCount > state.ChangedFrame + 1 ? state.Value : state.Before;
        }
    }
}
