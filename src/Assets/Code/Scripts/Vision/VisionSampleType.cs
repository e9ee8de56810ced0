/*
 * Sample types an IVisionSampler reports from GetSampleType.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision {
	public enum VisionSampleType {
		Start,
		Slowdown,
		Timeout
	}
}
