/*
 * Contract for a menu state's hooks: enter and exit start and finish notifications, plus Entering
 * and Exiting coroutines.
 */
using System.Collections;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler {

	public interface IStateHandler {
		void OnEnterStarted();
		void OnEnterFinished();
		void OnExitStarted();
		void OnExitFinished();

		IEnumerator Entering();
		IEnumerator Exiting();
	}

}
