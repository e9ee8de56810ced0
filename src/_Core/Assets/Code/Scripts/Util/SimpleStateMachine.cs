using GalsaNia.GameCoreLib;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    /// <summary>
    /// Implementation of hierarchical state machines
    /// </summary>
    public class SimpleStateMachine
    {
        #region class variables

        /// <summary>
        /// current state of state machine
        /// </summary>
        private State _currentState;

        /// <summary>
        /// transition that is currently processed
        /// </summary>
        private State.Transition _currentTransition;

        /// <summary>
        /// Coroutine holder to enable Unity co-routines
        /// </summary>
        protected ICoroutineRoot _coroutineRoot;

        /// <summary>
        /// MessageBus to send and listen to messages
        /// </summary>
        protected IMessageBus _messageBus;

        /// <summary>
        /// List containing the states that are not substates
        /// </summary>
        private List<State> rootStates = new List<State>();
        /// <summary>
        /// Dictionary of (id, state) for each state
        /// </summary>
        private Dictionary<string, State> states = new Dictionary<string, State>();

        /// <summary>
        /// name of transitions to be executed after current transition is done
        /// </summary>
        private string _pendingTransitionId;

        #endregion

        /// <summary>
        /// constructor for a state machine
        /// </summary>
        /// <param name="coroutineRoot">coroutine that will run this state machine, if this is a Unity scene control this is a SceneController instance</param>
        /// <param name="messageBus">message bus used to control scene and to receive messages from UI, can be null if not used.</param>
        public SimpleStateMachine(ICoroutineRoot coroutineRoot, IMessageBus messageBus)
        {
            _coroutineRoot = coroutineRoot;
            _messageBus = messageBus;
        }

        #region access protected members for derived classes to implement custom behavior

        /// <summary>
        /// Current state of state machine - for debug purposes only, do not access in your code to react to the current state
        /// Derived classes can use this instance
        /// </summary>
        protected State CurrentState {
            get {
                return _currentState;
            }
        }

        /// <summary>
        /// current state of state machine - for debug purposes only, do not access in your code to react to the current state
        /// </summary>
        public string CurrentStateId {
            get {
                return (_currentState == null) ? null : _currentState.Id;
            }
        }

        /// <summary>
        /// ID of the nest state, might be the same as CurrentStateId if state machine is not in transition
        /// </summary>
        public string NextStateId {
            get {
                return (_currentTransition != null)? _currentTransition.TargetState.Id : CurrentStateId;
            }
        }

        /// <summary>
        /// Current transition of state machine - for debug purposes only, do not access in your code to react to the current state
        /// Derived classes can use this instance
        /// </summary>
        protected State.Transition CurrentTransition {
            get {
                return _currentTransition;
            }
        }

        /// <summary>
        /// current transition of state machine - for debug purposes only, do not access in your code to react to the current state
        /// </summary>
        public string CurrentTransitionId {
            get {
                return (_currentTransition == null) ? null : _currentTransition.Id;
            }
        }

        /// <summary>
        /// true if the state machine is in a transition
        /// </summary>
        public bool InTransition {
            get {
                return (_currentTransition != null);
            }
        }

        #endregion

        #region public getter

        /// <summary>
        /// Gets the root states of the state machine.
        /// </summary>
        /// <returns>IEnumerable of root states.</returns>
        public IEnumerable<State> GetRootStates()
        {
            return rootStates;
        }

        /// <summary>
        /// Gets the state identified by id from state machine. Returns NULL if state does not exists.
        /// </summary>
        /// <param name="id">Name of the state to retrieve.</param>
        /// <returns>State identified by name or null if state not existing.</returns>
        public State GetState(string id)
        {
            if (states.ContainsKey(id))
            {
                return states[id];
            }

            Debug.LogWarning("Did not find state " + id + " in state machine");
            return null;
        }

        #endregion

        #region state machine control functions


        /// <summary>
        /// initialize the state machine, currentState is null until this has been called and finished.
        /// <br/>Finds initState from states dictionary, walks towards it until it can run its Entering routine recursively,
        /// starting from its top parent. Once at top, walks downwards. At each state, 
        /// finds the default child state and runs its Entering() function
        /// until no more substates. At this point the current state was changed to the
        /// initState.
        /// </summary>
        /// <param name="initStateId">state name of initial state to start from</param>
        /// <returns></returns>
        public virtual IEnumerator Initialize(string initStateId)
        {
            if(_currentState != null)
            {
                throw new System.InvalidOperationException("State machine is already initialized");
            }

            // get reference to init state and check if it exists
            if (!states.ContainsKey(initStateId))
            {
                Debug.LogError("State machine does not have init state " + initStateId);
                yield break;
            }
            State initState = states[initStateId];

            // walk up the parents until we have a root state and then walk "downwards" until we reach the init state
            // for root states find out to which initStateId leads to
            foreach(State state in rootStates)
            {
                if(state == initState || state.HasDescendantState(initState))
                {
                    // found a state that is either the initState or contains it as a substate
                    // run entering() on that state
                    yield return _coroutineRoot.RunAsync(EnterState(state));
                    break;
                }
            }

            // walk downwards until we reached initState
            while (System.Object.ReferenceEquals(_currentState, initState) == false)
            {
                State child = _currentState.FindNextChildOnPathToDescendant(initState);
                if(child == null)
                {
                    throw new System.Exception("Could not find path to " + initState.Id + " from " + _currentState.Id + ". This should never happen.");
                }
                // found a state that is either the initState or contains it as a substate
                // run entering() on that state
                yield return _coroutineRoot.RunAsync(EnterState(child));
            }

            // now we are at initState, we need to walk down default states
            State defaultState = _currentState.FindDefaultChild();
            while (defaultState != null)
            {
                yield return _coroutineRoot.RunAsync(EnterState(defaultState));
                defaultState = _currentState.FindDefaultChild();
            }

            yield break;
        }

        /// <summary>
        /// create a state, add it to states dictionary and to parent, if has parent
        /// </summary>
        /// <param name="id">unique ID of the state</param>
        /// <param name="parentId">unique ID of the parent state, empty if root state</param>
        /// <param name="isDefaultState">whether this state is the default state in its parent</param>
        /// <returns></returns>
        public State AddState(string id, string parentId = null, bool isDefault = false)
        {
            if (string.IsNullOrEmpty(id))
            {
                Debug.LogError("State id cannot be null or empty");
                return null;
            }
            State newState;
            if (string.IsNullOrEmpty(parentId))
            {
                // no parent provided, create a state without parents
                newState = new State(id, null, isDefault);
                rootStates.Add(newState);
            }
            else
            {
                // check whether parent is in dictionary
                if (!states.ContainsKey(parentId))
                {
                    Debug.LogError("Parent state with id " + parentId + " does not exist.");
                    return null;
                }

                // create state with parent
                newState = new State(id,states[parentId], isDefault);
            }

            // add state to states dictionary
            states.Add(id, newState);

            return newState;
        }

        /// <summary>
        /// set a state handler instance to the state identified by stateId
        /// </summary>
        /// <param name="stateId">ID of the state to use for this state handler</param>
        /// <param name="stateHandler">the state handler instance that gets called when entering state</param>
        public void SetStateHandler(string stateId, IStateHandler stateHandler)
        {
            if(states.ContainsKey(stateId))
            {
                states[stateId].SetStateHandler(stateHandler);
            }
            else
            {
                Debug.LogError("Could not set state handler for state " + stateId + ". State not contained in state machine.");
            }
        }

        /// <summary>
        /// Adds a transition to the state identified by fromId, the target state is given by toId
        /// </summary>
        /// <param name="fromId">ID of the state that the transition should be added</param>
        /// <param name="transitionId">ID of the transition</param>
        /// <param name="toId">ID of the state that the transition leads to</param>
        /// <returns></returns>
        public State.Transition AddTransition(string fromId, string transitionId, string toId)
        {
            if (string.IsNullOrEmpty(fromId) || string.IsNullOrEmpty(toId))
            {
                Debug.LogError("State id cannot be null or empty");
                return null;
            }
            if(!states.ContainsKey(fromId))
            {
                Debug.LogError("Did not find state "+fromId+" in state machine.");
                return null;
            }
            if (!states.ContainsKey(toId))
            {
                Debug.LogError("Did not find state " + toId + " in state machine.");
                return null;
            }

            // construct transition and add it to states transitions
            State.Transition newTransition = new State.Transition(transitionId, states[fromId], states[toId]);

            return newTransition;
        }

        #endregion

        #region convenience functions

        /// <summary>
        /// calls StateHandler.Entering and OnEnterFinished. Once this returns
        /// _currentState switches to new state.
        /// </summary>
        /// <param name="state">state to start</param>
        /// <returns></returns>
        private IEnumerator EnterState(State state)
        {
            if (state.StateHandler != null)
            {
                state.StateHandler.OnEnterStarted();
                yield return _coroutineRoot.RunAsync(state.StateHandler.Entering());
                state.StateHandler.OnEnterFinished();
            }
            _currentState = state;
        }

        /// <summary>
        /// Runs Exiting for the current state. After
        /// stateHandler.Exiting returns, _currentState will become the parent state.
        /// </summary>
        /// <returns></returns>
        private IEnumerator ExitCurrentState()
        {
            // run exit function
            if (_currentState.StateHandler != null)
            {
                _currentState.StateHandler.OnExitStarted();
                yield return _coroutineRoot.RunAsync(_currentState.StateHandler.Exiting());
                _currentState.StateHandler.OnExitFinished();
            }
            
            // switch current state to the parent state
            _currentState = _currentState.Parent;
        }

        /// <summary>
        /// run a transition that can target any current child or parent state
        /// </summary>
        /// <param name="transitionId">Id of the transition to use</param>
        public void StartTransition(string transitionId)
        {
            if(_currentTransition != null)
            {
                // a transition is already running, make this the pending transition and switch immediately after the current we are running
                Debug.Log("Transition "+_currentTransition.Id+" running. Set "+transitionId+" pending");
                _pendingTransitionId = transitionId;
            }
            else
            {
                if(_pendingTransitionId == transitionId)
                {
                    // using pending transition, clear it
                    Debug.Log("Starting pending transition. Set _pendingTransitionId to null");
                    _pendingTransitionId = null;
                }
                // start co-routine to use transition
                ServiceLocator.GetService<ICoroutineRoot>().RunAsync(UseTransition(transitionId));
            }            
        }

        /// <summary>
        /// check whether the current state has a transition with the name transitionId
        /// </summary>
        /// <param name="transitionId">name of the transition to check for</param>
        /// <returns></returns>
        public bool HasTransition(string transitionId)
        {
            if(_currentState != null)
            {
                State.Transition t = FindTransition(_currentState, transitionId);
                if(t != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// search for an transition id in all transitions of the current state and its parents
        /// </summary>
        /// <param name="transitionSource">state instance from where to start looking for the transition</param>
        /// <param name="transitionId">ID of the transition</param>
        /// <returns></returns>
        private State.Transition FindTransition(State transitionSource, string transitionId)
        {

            // check whether the transition is in the current state
            State.Transition transition = transitionSource.GetTransitionByName(transitionId, false, false);
            // if not, we look in the parent states until we reach the transition
            while (transition == null && transitionSource != null && transitionSource.Parent != null)
            {
                transitionSource = transitionSource.Parent;
                transition = transitionSource.GetTransitionByName(transitionId, false, false);
            }
            return transition;
        }

        /// <summary>
        /// find a transition from the current state or any parent state and switches to the target state of the transitions.
        /// This method might run for several frames until the new target state is active.
        /// </summary>
        /// <param name="transitionId">ID of the transition to use</param>
        /// <returns></returns>
        private IEnumerator UseTransition(string transitionId)
        {
            if (_currentTransition != null)
            {
                throw new System.Exception("Cannot start transition " + transitionId + ", already in transition " + _currentTransition.Id);
            }
            // uses only transitions from the current state and its parents
            State transitionSource = _currentState;
            State.Transition transition = FindTransition(transitionSource, transitionId);

            if (transition == null)
            {
                Debug.LogError("Could not find transition " + transitionId + " in state " + _currentState.Id);
                yield break;
            }
            if(!states.ContainsKey(transition.TargetState.Id))
            {
                throw new System.Exception("Transition " + transition.Id + " leads to state " + transition.TargetState.Id + " and this state is not in state machine. This should never happen.");
            }
            _currentTransition = transition;
            
            // nothing to do if current state equals targetState
            // exit all states until we reach common state

            while (_currentState != null && System.Object.ReferenceEquals(_currentState, transition.TargetState) == false && _currentState.HasDescendantState(transition.TargetState) == false)
            {
                yield return _coroutineRoot.RunAsync(ExitCurrentState());
            }

            if (_currentState == null)
            {
                // we reached the root state
                // walk up the parents until we have a root state and then walk "downwards" until we reach the init state
                // for root states find out to which initStateId leads to
                foreach (State state in rootStates)
                {
                    if (state == transition.TargetState || state.HasDescendantState(transition.TargetState))
                    {
                        // found a state that is either the initState or contains it as a substate
                        // run entering() on that state
                        yield return _coroutineRoot.RunAsync(EnterState(state));
                        break;
                    }
                }
            }
            // walk downwards until we reached targetState
            while (System.Object.ReferenceEquals(_currentState, transition.TargetState) ==false)
            {
                State child = _currentState.FindNextChildOnPathToDescendant(transition.TargetState);
                if (child == null)
                {
                    throw new System.Exception("Could not find path to " + transition.TargetState.Id + " from " + _currentState.Id + ". This should never happen.");
                }
                // found a state that is either the initState or contains it as a substate
                // run entering() on that state
                yield return _coroutineRoot.RunAsync(EnterState(child));
            }

            // now we are at targetState, we need to walk down default states
            State defaultState = _currentState.FindDefaultChild();
            while (defaultState != null)
            {
                yield return _coroutineRoot.RunAsync(EnterState(defaultState));
                defaultState = _currentState.FindDefaultChild();
            }

            _currentTransition = null;

            // start pending transition event if set
            if(_pendingTransitionId != null)
            {
                // this will run the pending transition
                // if another transition gets started by the time this transition is done, that one will become the new pending transtion
                StartTransition(_pendingTransitionId);
            }

            yield break;
        }

        #endregion

    }

}
