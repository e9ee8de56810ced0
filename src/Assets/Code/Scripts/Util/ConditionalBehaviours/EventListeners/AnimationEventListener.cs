/*
 * Turns animation-start messages from the message bus into events: a start of a listed animation
 * on an actor named ActorName raises OnTriggered, and any other start on that actor raises
 * OnDisableTriggered when TriggerDisableCameraEvent is set. With that flag, a switch to a camera
 * director whose location ids lack "CUTSCENE_CAMERA" also raises OnDisableTriggered. Stop uses the
 * bus fetched in Start, so Start must run first.
 */
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours.EventListeners
{
	public class AnimationEventListener : AbstractEventListener
	{

		public enum Event
		{
			Started
		}

		public string ActorName = "camera";
		public string AnimationName;
		public string[] AnimationNames;
		public Event ListenedEvent;

		public bool TriggerDisableCameraEvent = true;

		private IMessageBus _bus;

		public override void Start()
		{
			base.Start();
			_bus = ServiceLocator.GetService<IMessageBus>();
			_bus.Subscribe<AnimationStartedMessage>(OnAnimationStarted);
			if (TriggerDisableCameraEvent)
			{
				_bus.Subscribe<CurrentCameraDirectorChangingMessage>(OnCameraDirectorChanging);
			}
		}

		public override void Stop()
		{
			base.Stop();
			_bus.UnsubscribeAll(this);
		}

		private void OnAnimationStarted(AnimationStartedMessage obj)
		{
			if (ListenedEvent == Event.Started)
			{
				var sender = obj.Sender as MonoBehaviour;
				var autoAnimationController = sender.GetComponent<AutoAnimationController>();
				// With an empty ActorName the actor check is skipped and starts from any sender
				// count.
				if (!string.IsNullOrEmpty(ActorName))
				{
					if (autoAnimationController == null || !autoAnimationController.actorNames.Contains(ActorName))
					{
						//Abort but do not throw error if object does not need Autoanimations (and is not the camera)
						return;
					}
				}
				// Either field can match: "Walk" triggers when AnimationNames holds "Walk", even
				// if AnimationName is empty.
				if (obj.AnimationName == AnimationName || AnimationNames.Any(n => n == obj.AnimationName))
				{
					TriggerEvent(null);
				}
				else if (TriggerDisableCameraEvent)
				{
					TriggerDisableEvent(null);
				}
			}
		}

		private void OnCameraDirectorChanging(CurrentCameraDirectorChangingMessage obj)
		{
			if (obj.NewDirector == null)
			{
				return;
			}
			if (!obj.NewDirector.LocationIds.Any(id => id == "CUTSCENE_CAMERA"))
			{
				TriggerDisableEvent(null);
			}
		}
	}
}
