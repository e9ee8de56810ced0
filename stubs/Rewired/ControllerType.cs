// Stand-in for Rewired: ControllerType, the kinds of controllers Rewired knows.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }
}
