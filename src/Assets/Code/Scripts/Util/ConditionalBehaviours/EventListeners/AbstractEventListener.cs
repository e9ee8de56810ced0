/*
 * Base for ScriptableObject listeners whose subclasses decide when to raise OnTriggered or
 * OnDisableTriggered. Start and Stop here only flip Running; subclasses override them to subscribe
 * to and leave their message sources.
 */
using System;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours.EventListeners
{
	public abstract class AbstractEventListener : ScriptableObject
	{

		public event EventHandler OnTriggered;
		public event EventHandler OnDisableTriggered;

		public bool Running { get; protected set; }

		protected virtual void TriggerEvent(EventArgs e)
		{
			if (OnTriggered != null)
			{
				OnTriggered(this, e);
			}
		}

		protected virtual void TriggerDisableEvent(EventArgs e)
		{
			if (OnDisableTriggered != null)
			{
				OnDisableTriggered(this, e);
			}
		}

		public bool HasListeners()
		{
			// Only OnTriggered counts, so a listener with only disable subscribers reports false.
			return OnTriggered != null;
		}
		public virtual void Start()
		{
			Running = true;
		}

		public virtual void Stop()
		{
			Running = false;
		}
	}
}
