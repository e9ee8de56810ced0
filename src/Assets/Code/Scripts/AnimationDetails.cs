/*
 * Serializable value holding an animation's name, group name and float length.
 */
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    [Serializable]
    public struct AnimationDetails
    {
        public string Name;
        public string GroupName;
        public float Length;
    }
}
