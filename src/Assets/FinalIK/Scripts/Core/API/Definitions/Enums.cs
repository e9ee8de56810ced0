using System;

namespace RootMotion {

	// X Y and Z axis
	[Serializable]
	public enum Axis { X, Y, Z }
}
