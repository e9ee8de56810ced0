/*
 * A scene sampler that poses its GameObject from Clip at t × clip length. SampleIndex −1 samples
 * at any found count.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision
{
	public class VisionSampleBehaviour : MonoBehaviour, IVisionSampler
	{
		public VisionSampleType Type;
		public AnimationClip Clip;
		public int SampleIndex = -1;
		
		public VisionSampleType GetSampleType()
		{
			return Type;
		}

		public int GetSampleIndex()
		{
			return SampleIndex;
		}

		public void Sample(float t)
		{
			if (Clip != null)
			{				
				Clip.SampleAnimation(gameObject, Clip.length * t);
			}
		}
	}
}
