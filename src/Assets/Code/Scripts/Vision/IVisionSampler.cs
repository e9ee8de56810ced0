/*
 * Contract for a sampler reporting a VisionSampleType and index, sampled at a float t.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision {
	public interface IVisionSampler {
		VisionSampleType GetSampleType();
		int GetSampleIndex();
		void Sample(float t);
	}
}
