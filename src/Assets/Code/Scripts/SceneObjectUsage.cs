/*
 * Combinable usage flags; no member has the value zero.
 */
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    [Flags]
    public enum SceneObjectUsage
    {
        Default = 1,
        Animated = 2,
        Transform = 4
    }
}
