using System.Collections.Generic;
using UnityEngine.Assertions;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    // represents a state in a state machine
    public class State
    {
        /// <summary>
        /// unique id of this state
        /// </summary>
        private string id;
        /// <summary>
        /// instance of state handler, do custom entering and exiting actions
        /// </summary>
        private IStateHandler stateHandler;
        /// <summary>
        /// marks this state as a default substate
        /// </summary>
        private bool isDefaultState;
        /// <summary>
        /// the parent state of this state
        /// </summary>
        private State parent;
        /// <summary>
        /// all states that are substates of this state
        /// </summary>
        private List<State> substates = new List<State>();
        /// <summary>
        /// all transitions that link to or from this state with other states
        /// </summary>
        private List<Transition> transitions = new List<Transition>();

        /// <summary>
        /// constructs a new state, and adds it to parent
        /// </summary>
        /// <param name="id">unique ID of the state</param>
        /// <param name="parent">parent state</param>
        /// <param name="isDefaultState">whether this is a default substate within its parent</param>
        public State(string id, State parent = null, bool isDefaultState = false)
        {
            this.id = id;
            this.isDefaultState = isDefaultState;
            if (parent != null)
            {
                parent.substates.Add(this);
                this.parent = parent;
            }
        }

        /// <summary>
        /// unique ID of the state
        /// </summary>
        public string Id {
            get {
                return id;
            }
        }

        /// <summary>
        /// state handler of the state
        /// </summary>
        public IStateHandler StateHandler {
            get {
                return this.stateHandler;
            }

        }

        /// <summary>
        /// parent state of the state
        /// </summary>
        public State Parent {
            get {
                return this.parent;
            }

        }

        /// <summary>
        /// set state handler, uses dependency injection
        /// </summary>
        /// <param name="stateHandler">instance that handles state events like entering or exiting</param>
        public void SetStateHandler(IStateHandler stateHandler)
        {
            this.stateHandler = stateHandler;
        }

        /// <summary>
        /// override for debug output
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return id;
        }

        /// <summary>
        /// Get all substates of this state
        /// </summary>
        /// <returns>list with all substates</returns>
        public List<State> GetSubStates()
        {
            // return a copy of substates
            return new List<State>(this.substates);
        }

        /// <summary>
        /// Get all transitions from this state to other states
        /// </summary>
        /// <returns></returns>
        public List<Transition> GetTransitions()
        {
            // return a copy of transitions
            return new List<Transition>(transitions);
        }

        /// <summary>
        /// find a state instance in this state or its substates by its ID
        /// </summary>
        /// <param name="name">ID of the state to search for</param>
        /// <returns></returns>
        public State GetStateByName(string name)
        {
            if(id == name)
            {
                return this;
            }
            // check children
            foreach (State state in this.substates)
            {
                State go = state.GetStateByName(name);
                if( go != null)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// find a transition in this and optionally children and parents
        /// </summary>
        /// <param name="name">ID of the transition to search for</param>
        /// <param name="checkChildren">whether substates should also be searched</param>
        /// <param name="checkParents">whether parent states should be searched</param>
        /// <returns></returns>
        public Transition GetTransitionByName(string name, bool checkChildren, bool checkParents)
        {
            // check own transitions
            foreach (Transition transition in this.transitions)
            {
                if (transition.Id == name)
                {
                    return transition;
                }
            }
            if (checkChildren)
            {
                // check children
                foreach (State state in this.substates)
                {
                    Transition transition = state.GetTransitionByName(name, true, false);
                    if (transition != null)
                    {
                        return transition;
                    }
                }
            }
            if(checkParents && this.Parent != null)
            {
                Transition transition = this.Parent.GetTransitionByName(name,false, true);
                if(transition != null)
                {
                    return transition;
                }
            }
            return null;
        }

        /// <summary>
        /// If substates contain a default state, return that, else return NULL
        /// </summary>
        /// <returns></returns>
        public State FindDefaultChild()
        {
            foreach (State state in this.substates)
            {
                if (state.isDefaultState)
                {
                    return state;
                }
            }
            return null;
        }

        /// <summary>
        /// whether descendant is contained in substates of state
        /// </summary>
        /// <param name="descendant"></param>
        /// <returns></returns>
        public bool HasDescendantState(State descendant)
        {
            // check whether leaf is in children
            if(substates.Contains(descendant))
            {
                return true;
            }
            // walk down descendants to check whether they contain leaf
            foreach (State child in substates)
            {
                if (child.HasDescendantState(descendant))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// given the descendant state, give a state that contains the descendant in its substates or null, if descendant was not found.
        /// If the descendant was found by iterating the substates of the state, return the descendant, else the state that contains the descendant in its substates.
        /// </summary>
        /// <param name="descendant">state to find the parent of</param>
        /// <returns>the substate or null</returns>
        public State FindNextChildOnPathToDescendant(State descendant)
        {
            if(substates.Contains(descendant))
            {
                return descendant;
            }
            // find state that has the descendent
            foreach (State child in substates)
            {
                if (child.HasDescendantState(descendant))
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// whether state has state among substates or not
        /// </summary>
        /// <param name="child">state instance to search for in substates</param>
        /// <returns>true of state is contained in substates</returns>
        public bool HasSubstate(State child)
        {
            if (substates.Contains(child))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// a transition that links two states with each other, directed
        /// </summary>
        public class Transition
        {
            private string id;
            private State startState;
            private State targetState;

            /// <summary>
            /// create a transition instance and add it to the start state of the transition
            /// </summary>
            /// <param name="id">unique ID of this transition</param>
            /// <param name="startState">state that will call at runtime the conditions of the transtion</param>
            /// <param name="targetState">state that will be the result (target) of the transition</param>
            public Transition(string id, State startState, State targetState)
            {
                this.id = id;
                this.startState = startState;
                this.targetState = targetState;

                if (startState.GetTransitionByName(id, false, false) != null)
                {
                    UnityEngine.Debug.LogWarning("state " + startState.Id + " has already a transition with name " + id);
                }

                startState.transitions.Add(this);

            }

            /// <summary>
            /// unique ID of transition
            /// </summary>
            public string Id
            {
                get
                {
                    return id;
                }
            }

            /// <summary>
            /// state that owns the transition and where it starts
            /// </summary>
            public State StartState
            {
                get
                {
                    return startState;
                }
            }

            /// <summary>
            /// state that the transition leads to
            /// </summary>
            public State TargetState
            {
                get
                {
                    return targetState;
                }
            }
        }
    }
}
