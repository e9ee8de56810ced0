/*
 * One-member enum; LoggedWarningOrError is its value zero and default.
 */
namespace Assets.Code.Scripts.Benchmark {
	public enum LogTestCases {
		LoggedWarningOrError
	}
}
