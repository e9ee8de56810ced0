/*
 * Two values: LowSceneFps is zero and LowShotFps is one.
 */
namespace Assets.Code.Scripts.Benchmark {
	public enum RenderingTests {
		LowSceneFps,
		LowShotFps
	}
}
