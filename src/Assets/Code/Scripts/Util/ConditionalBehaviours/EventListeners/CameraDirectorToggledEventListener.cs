/*
 * Raises OnTriggered on a camera director change: for Activated when the new director's location
 * ids contain DirectorId, for Deactivated when the old director's do. A switch between two
 * directors that both carry DirectorId fires listeners set to either event. OnDisableTriggered is
 * never raised here.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours.EventListeners
{
	public class CameraDirectorToggledEventListener : AbstractEventListener
	{
		public enum Event
		{
			Activated,
			Deactivated
		}

		public string DirectorId;
		public Event ListenedEvent;

		private IMessageBus _bus;

		public override void Start()
		{
			base.Start();
			_bus = ServiceLocator.GetService<IMessageBus>();
			_bus.Subscribe<CurrentCameraDirectorChangingMessage>(OnCurrentCameraDirectorChanging);
		}

		public override void Stop()
		{
			base.Stop();
			_bus.UnsubscribeAll(this);
		}

		private void OnCurrentCameraDirectorChanging(CurrentCameraDirectorChangingMessage obj)
		{
			switch (ListenedEvent)
			{
			case Event.Activated:
				if (obj.NewDirector != null && obj.NewDirector.LocationIds.Contains(DirectorId))
				{
					TriggerEvent(null);
				}
				break;
			case Event.Deactivated:
				if (obj.OldDirector != null && obj.OldDirector.LocationIds.Contains(DirectorId))
				{
					TriggerEvent(null);
				}
				break;
			}
		}
	}
}
