/*
 * A contract with one method that takes and returns nothing.
 */
namespace Assets.Code.Scripts.Benchmark {
	public interface IBenchmarkRunner {
		void RunBenchmark();
	}
}
