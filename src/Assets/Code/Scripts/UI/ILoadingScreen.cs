/*
 * Contract for a loading screen reporting Loading and Progress for an IAsyncOp set through
 * SetOperation.
 */
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {

	public interface ILoadingScreen {
		bool Loading { get; }
		float Progress { get; }

		void SetOperation(IAsyncOp operation);
	}

}
