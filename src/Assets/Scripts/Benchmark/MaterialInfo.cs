namespace Assets.Code.Scripts.Benchmark {
	// the columns of the materials sheet, in their order
	public enum MaterialInfo {
		Name,
		UseCount,
		Shader,
		Passes,
		IsSupported
	}
}
