/*
 * One-member enum; MissingMaterial is its value zero and default.
 */
namespace Assets.Code.Scripts.Benchmark {
	public enum MaterialTestCase {
		MissingMaterial
	}
}
