namespace Assets.Code.Scripts.Benchmark {
	// the columns of the log sheet, in their order
	public enum Log {
		Type,
		Message,
		StackTrace
	}
}
