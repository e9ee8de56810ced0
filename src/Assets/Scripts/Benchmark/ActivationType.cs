/*
 * Bit flags, each a distinct power of two, so values combine with OR.
 */
using System;

namespace Assets.Code.Scripts.Benchmark {
	[Flags]
	public enum ActivationType {
		Start = 1,
		SceneEnter = 2,
		Shot = 4,
		SceneExit = 8
	}
}
