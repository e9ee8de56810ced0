// Stand-in for Rewired: Player, whose actions answer from the controllers assigned to it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper();
        }

        public int id { get; private set; }

        public string name { get; private set; }

        public ControllerHelper controllers { get; private set; }

        /// <summary>
        /// Reads the action by name straight from each assigned controller; Rewired goes through
        /// the player's enabled controller maps, which this stub does not have.
        /// </summary>
        public bool GetButton(string actionName)
        {
            return controllers.All.Any(c => c.GetValue(actionName) != 0f);
        }

        public bool GetButtonPrev(string actionName)
        {
            return controllers.All.Any(c => c.GetPreviousValue(actionName) != 0f);
        }

        public bool GetButtonDown(string actionName)
        {
            return GetButton(actionName) && !GetButtonPrev(actionName);
        }

        public bool GetButtonUp(string actionName)
        {
            return !GetButton(actionName) && GetButtonPrev(actionName);
        }

        // Of several controllers, the value farthest from rest wins.
        public float GetAxis(string actionName)
        {
            var result = 0f;
            foreach (var controller in controllers.All)
            {
                var value = controller.GetValue(actionName);
                if (Mathf.Abs(value) > Mathf.Abs(result))
                {
                    result = value;
                }
            }
            return result;
        }

        public sealed class ControllerHelper
        {
            private readonly List<Controller> _controllers = new List<Controller>();

            internal ControllerHelper()
            {
            }

            internal IEnumerable<Controller> All
            {
                get { return _controllers; }
            }

            public int joystickCount
            {
                get { return _controllers.OfType<Joystick>().Count(); }
            }

            public IList<Joystick> Joysticks
            {
                get { return _controllers.OfType<Joystick>().ToList().AsReadOnly(); }
            }

            /// <summary>
            /// Ranks controllers by a shared counter that each nonzero value set raises, so a
            /// controller never given one is skipped.
            /// </summary>
            public Controller GetLastActiveController()
            {
                Controller last = null;
                foreach (var controller in _controllers)
                {
                    if (controller.lastActivity > 0 && (last == null || controller.lastActivity > last.lastActivity))
                    {
                        last = controller;
                    }
                }
                return last;
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null || _controllers.Contains(controller))
                {
                    return;
                }
                if (removeFromOtherPlayers)
                {
                    foreach (var player in ReInput.players.Players)
                    {
                        player.controllers.RemoveController(controller);
                    }
                }
                _controllers.Add(controller);
            }

            public void RemoveController(Controller controller)
            {
                _controllers.Remove(controller);
            }
        }
    }
}
