/*
 * Raises OnTriggered when the current context changes to one listed in ContextIds. Start also
 * fires once for each already-current context whose owner id is listed.
 */
using System.Linq;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours.EventListeners
{
	public class ContextChangedListener : AbstractEventListener
	{

		public string[] ContextIds;

		public override void Start()
		{
			base.Start();
			ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangedMessage>(OnContextChanged);

			// Covers contexts entered before Start; two listed current contexts fire twice.
			foreach (var context in ServiceLocator.GetService<IGameControl>().CurrentContexts)
			{
				if (ContextIds.Any(ctx => ctx == context.Owner.Id))
				{
					TriggerEvent(System.EventArgs.Empty);
				}
			}

		}

		public override void Stop()
		{
			base.Stop();
			ServiceLocator.GetService<IMessageBus>().UnsubscribeAll(this);
		}

		private void OnContextChanged(CurrentContextChangedMessage msg)
		{
			if (ContextIds.Any(ctx => ctx == msg.NewContextId))
			{
				TriggerEvent(System.EventArgs.Empty);
			}
		}
	}
}
