// Stand-in for Rewired: ReInput, the input manager's players and the joysticks the host or a test plugs in (none otherwise).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly PlayerHelper _players = new PlayerHelper();
        private static readonly ControllerHelper _controllers = new ControllerHelper();

        public static bool isReady
        {
            get { return true; }
        }

        public static PlayerHelper players
        {
            get { return _players; }
        }

        public static ControllerHelper controllers
        {
            get { return _controllers; }
        }

        public sealed class PlayerHelper
        {
            // The input manager's data holds the one player Rewired creates by default.
            private readonly List<Player> _players = new List<Player> { new Player(0, "Player0") };

            internal PlayerHelper()
            {
            }

            public IList<Player> Players
            {
                get { return _players.AsReadOnly(); }
            }

            public Player GetPlayer(int playerId)
            {
                return _players.FirstOrDefault(p => p.id == playerId);
            }
        }

        public sealed class ControllerHelper
        {
            private readonly List<Joystick> _joysticks = new List<Joystick>();
            private int _nextJoystickId;

            internal ControllerHelper()
            {
            }

            // Plugs a joystick in, as the host or a test does; as Rewired does by default, the first player without one gets it.
            internal Joystick AddJoystick(string name, Guid hardwareTypeGuid)
            {
                var joystick = new Joystick(_nextJoystickId++, name, hardwareTypeGuid);
                joystick.isConnected = true;
                _joysticks.Add(joystick);
                var player = players.Players.FirstOrDefault(p => p.controllers.joystickCount == 0);
                if (player != null)
                {
                    player.controllers.AddController(joystick, false);
                }
                return joystick;
            }

            // Unplugs the joystick: it leaves its player.
            internal void RemoveJoystick(Joystick joystick)
            {
                if (joystick == null || !_joysticks.Remove(joystick))
                {
                    return;
                }
                joystick.isConnected = false;
                foreach (var player in players.Players)
                {
                    player.controllers.RemoveController(joystick);
                }
            }
        }
    }
}
