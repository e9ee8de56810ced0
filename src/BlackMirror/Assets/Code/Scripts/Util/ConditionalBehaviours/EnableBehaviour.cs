/*
 * Switches Target's components, or with Recursive those of its whole hierarchy, to Active on the
 * trigger event and to the opposite on the disable event, so a disable event undoes the trigger.
 */
using System;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours
{
	public class EnableBehaviour : AbstractConditionalBehaviour
	{

		public GameObject Target;
		public bool Active;

		public bool Recursive;

		public bool DisableOnAwake;

		void Awake()
		{
			// Starts the target switched off before any event, whatever Active holds.
			if (DisableOnAwake)
			{
				if (Recursive)
				{
					GameObjectUtil.SetComponentsRecursive(Target.transform, false);
				}
				else
				{
					GameObjectUtil.SetComponents(Target, false);
				}
			}
		}

		protected override void OnEventTriggered(object sender, EventArgs e)
		{
			if (Target != null)
			{
				if (Recursive)
				{
					GameObjectUtil.SetComponentsRecursive(Target.transform, Active);
				}
				else
				{
					GameObjectUtil.SetComponents(Target, Active);
				}
			}
			else
			{
				Debug.LogWarning("Target == null");
			}
		}

		protected override void OnDisableEventTriggered(object sender, EventArgs e)
		{
			if (Target != null)
			{
				if (Recursive)
				{
					GameObjectUtil.SetComponentsRecursive(Target.transform, !Active);
				}
				else
				{
					GameObjectUtil.SetComponents(Target, !Active);
				}
			}
		}
	}
}
