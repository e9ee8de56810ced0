/*
 * Contract exposing whether VR is enabled and its UI camera, with hooks for UI opening and
 * closing.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util {
	public interface IVRManager {
		void OnOpenUI (bool clearBackground, bool blurUI);
		void OnCloseUI ();
		bool VREnabled { get; }
		Camera VRUICamera { get; }
	}
}
