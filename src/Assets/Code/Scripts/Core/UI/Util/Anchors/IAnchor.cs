/*
 * Contract for objects that update a given Unity Transform.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors {
	public interface IAnchor {
		void UpdateTransform(Transform transform);
	}
}
