using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations.Config;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Holds animation states keyed by name. Animation lookups scan every state, so their cost
    /// grows with the total number of animations.
    /// </summary>
    internal class AutoAnimationStateCollection
    {
        /// <summary>
        /// internal collection of states
        /// </summary>
        private Dictionary<string, AutoAnimationStateItem> _states;

        /// <summary>
        /// creates a new collection instance
        /// </summary>
        public AutoAnimationStateCollection()
        {
            _states = new Dictionary<string, AutoAnimationStateItem>();
        }

        /// <summary>
        /// creates and returns a state for the given name
        /// </summary>
        internal AutoAnimationStateItem CreateEmptyState(string name)
        {
            // Returns the existing state when the name is already known and never replaces it. A
            // second call with the same name gives the same instance.
            if (!_states.ContainsKey(name)) _states.Add(name, new AutoAnimationStateItem(name));
            return _states[name];
        }

        /// <summary>
        /// adds the animations and states provides by the configuration
        /// </summary>
        internal void AddConfig(AutoAnimationConfig config)
        {
	        // Null state entries are skipped. Entries that share a name all add their animations
	        // to one state.
	        foreach (AutoAnimationStateConfig stateConfig in config.States)
	        {
		        if (stateConfig == null) continue;
		        if (!_states.ContainsKey(stateConfig.Name)) _states.Add(stateConfig.Name, new AutoAnimationStateItem(stateConfig.Name));
		        _states[stateConfig.Name].AddAnimations(stateConfig.Animations, config);
	        }
        }

        /// <summary>
        /// gets the state item for the given name
        /// </summary>
        internal AutoAnimationStateItem GetState(string name)
        {
            if (_states.ContainsKey(name)) return _states[name];
            return null;
        }

        /// <summary>
        /// gets an enumeration of all state items
        /// </summary>
        internal IEnumerable<AutoAnimationStateItem> GetStates()
        {
            foreach (AutoAnimationStateItem state in _states.Values)
                yield return state;
        }

        /// <summary>
        /// gets the name of the state containting the given animation
        /// </summary>
        internal string GetStateNameContainingAnimation(string name)
        {
            // Throws a NullReferenceException when no state holds the animation, because the
            // lookup below returns null.
            return this.GetStateContainingAnimation(name).Name;
        }

        /// <summary>
        /// gets the state containting the given animation
        /// </summary>
        internal AutoAnimationStateItem GetStateContainingAnimation(string name)
        {
            // Returns the first match in dictionary enumeration order when several states hold an
            // animation of this name, or null when none does.
            return _states.Values.FirstOrDefault(state => state.HasAnimation(name));
        }

        /// <summary>
        /// returns a list of available animation variants
        /// </summary>
        internal IEnumerable<string> GetAnimationVariants(string animationName)
        {
            // This is a prefix match. "Walk" yields "Walk" itself as well as "WalkFast", from all
            // states.
            return _states.SelectMany(state => state.Value.Animations).Where(anim => anim.Name.StartsWith(animationName)).Select(anim => anim.Name);
        }

        /// <summary>
        /// is the given state item known by the collection
        /// </summary>
        internal bool HasState(string state)
        {
            return _states.ContainsKey(state);
        }

        /// <summary>
        /// is an animation with the given name known by the controller
        /// </summary>
        internal bool HasAnimation(string name)
        {
            return _states.Values.Any(state => state.HasAnimation(name));
        }

        /// <summary>
        /// gets an animation by name
        /// </summary>
        internal AutoAnimationAnimConfig GetAnimation(string name)
        {
            // Null when no state holds the animation.
            return _states.Values.FirstOrDefault(state => state.HasAnimation(name))?.GetAnimation(name);
        }

        /// <summary>
        /// gets an animation by name or returns null if it doesnt exist
        /// </summary>
        internal AutoAnimationAnimConfig TryGetAnimation(string name)
        {
            // A null from a state means it is not there, so the search moves on to the next state.
            foreach (AutoAnimationStateItem state in _states.Values)
            {
                AutoAnimationAnimConfig result = state.GetAnimation(name);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// gets an animation by id
        /// </summary>
        internal AutoAnimationAnimConfig GetAnimationById(int id)
        {
            // Returns the first animation with the id, or null when there is none.
            foreach (AutoAnimationStateItem state in _states.Values)
                foreach (AutoAnimationAnimConfig animation in state.Animations)
                    if (animation.Id == id) return animation;

            return null;
        }

        /// <summary>
        /// A private class saving acquired pathweight and corresponding route.
        /// </summary>
        private class AStarNode
        {
            /// <summary>
            /// Cost counts transitions from the start node. Only the start node has a null
            /// PreviousNode, which ends the walk back in FetchTransitions.
            /// </summary>
            public AStarNode(string stateName)
            {
                Cost = 0.0;
                PreviousNode = null;
                State = stateName;
            }
            public double Cost { get; set; }
            public AStarNode PreviousNode { get; set; }
            public string State { get; set; }
        }

        /// <summary>
        /// A private Method that expands a node in animation state evaluation.
        /// </summary>
        private void Expand(AStarNode currentNode, List<AStarNode> open, List<AStarNode> closed)
        {
            // A target name with no state of its own is a dead end and gets no successors.
            if (!HasState(currentNode.State)) return;
            foreach (AutoAnimationAnimConfig animation in GetState(currentNode.State).Animations)
            {
                // Animations without a target state are not transitions.
                if (animation.TargetState == null) continue;

                if (closed.Exists(n => n.State == animation.TargetState)) continue;

                // Every transition costs 1, so Cost is the number of animations played to get
                // here.
                var newCost = currentNode.Cost + 1.0;
                
                // The open list never holds two nodes for one state. A cheaper route replaces the
                // predecessor instead.
                AStarNode node = open.Find(n => n.State == animation.TargetState);
                if (node == null)
                {
                    node = new AStarNode(animation.TargetState)
                    {
                        PreviousNode = currentNode,
                        Cost = newCost
                    };
                    open.Add(node);
                }
                else if (node.Cost > newCost)
                {
                    node.PreviousNode = currentNode;
                    node.Cost = newCost;
                    open.Sort(this.SortOpenList);
                }
            }
        }

        /// <summary>
        /// Sorts List of AStarNodes, places max Cost at position 0.
        /// </summary>
        private int SortOpenList(AStarNode a, AStarNode b)
        {
            // Sorts by cost in descending order, so the highest Cost lands at index 0. List.Sort
            // is unstable, so equal costs keep no fixed order.
            if (a.Cost == b.Cost) return 0;
            if (a.Cost < b.Cost) return 1;
            return -1;
        }

        /// <summary>
        /// Postprocessor for A*. converts pathweight and route to useable AnimationConfig
        /// </summary>
        private AutoAnimationAnimConfig[] FetchTransitions(AStarNode currentNode)
        {
            // Walks back from the target and inserts each transition at the front, so the result
            // runs from start to target. For A→B→C it gives [A to B, B to C].
            var result = new List<AutoAnimationAnimConfig>();
            while (currentNode.PreviousNode != null)
            {
                // Any node with a predecessor was reached from an expanded state. Expand returns
                // early for unknown states, so GetState here is not null.
                result.Insert(0, GetState(currentNode.PreviousNode.State).GetTransitionAnimation(currentNode.State));
                currentNode = currentNode.PreviousNode;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Searching for a way from animation states.
        /// 
        /// This method is build after the A* algortithm.
        /// </summary>
        public AutoAnimationAnimConfig[] FindTransition(string startState, string targetState)
        {
            // Returns an empty array when start equals target, and null when the target cannot be
            // reached.
            List<AStarNode> closed = new List<AStarNode>();
            List<AStarNode> open = new List<AStarNode> {new AStarNode(startState)};

            do
            {
                // The list is non-empty here. It starts with the start node, and the loop only
                // repeats while nodes remain.
                AStarNode currentNode = open[0];
                open.RemoveAt(0);

                if (currentNode.State == targetState)
                {
                    return this.FetchTransitions(currentNode);
                }
                this.Expand(currentNode, open, closed);
                // The node is closed after its expansion. From then on Expand never reopens its
                // state.
                closed.Add(currentNode);
            } while (open.Count > 0);
            return null;
        }
    }
}
