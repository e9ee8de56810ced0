/*
 * Base for components that react to an AbstractEventListener. Subclasses subscribe in Start and
 * unsubscribe in OnDestroy or when Event is replaced. The listener is started on the first
 * subscription if it is not running, and stopped once it has no listeners left, so several
 * behaviours can share one listener. Nothing is subscribed outside play mode.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours.EventListeners;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours
{
    public abstract class AbstractConditionalBehaviour : MonoBehaviour
    {
        [SerializeField, HideInInspector]
        private AbstractEventListener _event;

        public AbstractEventListener Event
        {
            get
            {
                return _event;
            }
            set
            {
                // Detaching from the old listener first keeps its handlers and running state from
                // outliving the swap.
                Unregister();
                _event = value;
                Register();
            }
        }

        protected abstract void OnEventTriggered(object sender, EventArgs e);

        protected virtual void OnDisableEventTriggered(object sender, EventArgs e)
        {
        }

        protected virtual void Start()
        {
            Register();
        }

        private void OnDestroy()
        {
            Unregister();
        }

        private void Register()
        {
            if (Event != null && UnityEngine.Application.isPlaying)
            {
                Event.OnTriggered += OnEventTriggered;
                Event.OnDisableTriggered += OnDisableEventTriggered;
                if (!Event.Running)
                {
                    Event.Start();
                }
            }
        }

        private void Unregister()
        {
            if (Event != null && UnityEngine.Application.isPlaying)
            {
                Event.OnTriggered -= OnEventTriggered;
                Event.OnDisableTriggered -= OnDisableEventTriggered;
                // Stopping only when no listeners remain leaves a shared listener running for its
                // other subscribers.
                if (Event.Running && !Event.HasListeners())
                {
                    Event.Stop();
                }
            }
        }
    }
}
