/*
 * Lets scene-object messages fire UnityEvents set up in the inspector. Each entry pairs an event
 * id with a UnityEvent, and a message invokes every entry whose id matches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Effects
{
    /// <summary>
    /// Serializable subclass used as the element type of the inspector array.
    /// </summary>
    [Serializable]
	public class UnityEventEffects : UnityEventEffect {}

    [Serializable]
	public class UnityEventEffect
    {
        public string EffectEventID;
		public UnityEvent EffectEvent;
    }

    public class EffectTrigger : MonoBehaviour, ISceneObjectMessageReciever
    {
        public UnityEventEffects[] Events;

        public IEnumerable<string> AvailableEvents
		{
			get { return Events.Select(evt => evt.EffectEventID); }
		}

        public void SendSceneObjectMessage(string msg)
        {
            // All matching entries run in array order, so entries with duplicate ids all fire, and
            // a message that matches nothing does nothing.
            foreach(var evt in Events)
            {
                if (evt.EffectEventID == msg)
                {
                    evt.EffectEvent.Invoke ();
                }
            }
        }
    }
}
