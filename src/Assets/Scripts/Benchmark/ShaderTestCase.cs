/*
 * One-member enum; UnsupportedShader is its value zero and default.
 */
namespace Assets.Code.Scripts.Benchmark {
	public enum ShaderTestCase {
		UnsupportedShader
	}
}
