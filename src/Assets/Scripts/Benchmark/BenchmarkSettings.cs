/*
 * Asset listing the context ids that the benchmark run skips.
 */
using UnityEngine;

namespace Assets.Code.Scripts.Benchmark {
	public class BenchmarkSettings : ScriptableObject {
		public string[] IgnoredContextIds;
	}
}
