/*
 * Flags for the kinds of player action that can be blocked; Move, Movement and DeviceInputEvents
 * are aliases of Mobility.
 */
using System;

namespace GalsaNia.GameCoreLib.GameComponents
{
    [Flags]
    public enum BlockOperations
    {
        None = 0,
        Mobility = 1,
        Interaction = 2,
        Character = 4,
        TransitionToContext = 8,
        ReplaceContext = 16,
        Move = Mobility,
        Movement = Mobility,
        DeviceInputEvents = Mobility
    }
}
