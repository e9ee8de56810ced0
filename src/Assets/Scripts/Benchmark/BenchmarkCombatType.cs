/*
 * Declares an enum with no named values; only its default zero exists.
 */
namespace Assets.Code.Scripts.Benchmark {
	public enum BenchmarkCombatType {
	}
}
