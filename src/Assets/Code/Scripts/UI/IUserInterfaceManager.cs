/*
 * Contract for looking up view models, UI cameras and canvases by string id, and blocking mouse
 * input.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {

	public interface IUserInterfaceManager {

		ViewModel GetViewmodel(string id);

		Camera GetUICamera(string id);

		Canvas GetUICanvas(string id);

		void SetMouseInputBlocked(bool blocked);
	}

}
