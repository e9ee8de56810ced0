/*
 * Contract for a menu state machine keyed by string ids. States take a parent id and a default
 * flag and get IStateHandler objects, and named transitions link them. Initialize is a coroutine
 * given the first state id, and InTransition, NextStateId and CurrentTransitionId report a started
 * transition.
 */
using System.Collections;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {
	public interface IMenuStateMachine {
		IEnumerator Initialize(string initStateId);

		string CurrentStateId { get; }
		string NextStateId { get; }
		string CurrentTransitionId { get; }
		bool InTransition { get; }

		State GetState(string id);
		State AddState(string id, string parentId, bool isDefaultState);
		void SetStateHandler(string stateId, IStateHandler stateHandler);
		State.Transition AddTransition(string fromId, string transitionId, string toId);

		void StartTransition(string transitionId);
		bool HasTransition(string transitionId);
	}
}
