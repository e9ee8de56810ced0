using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Effects
{
	// Keeps the blend of a copied post processing (e.g. on the cutscene camera) in step with the camera it was copied from.
	public class PostprocessingBlendFactorUpdater : MonoBehaviour
	{
		public BlendablePostProcessingBehaviour Source;
		public BlendablePostProcessingBehaviour Target;

		private void Update()
		{
			// Copies every frame. Nothing happens until both ends are assigned.
			if (Source == null || Target == null)
			{
				return;
			}

			Target.ProfileA = Source.ProfileA;
			Target.ProfileB = Source.ProfileB;
			Target.Factor = Source.Factor;
		}
	}
}
