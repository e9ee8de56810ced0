/*
 * A path point: a target position, an optional target rotation gated by HasTargetRotation, and a
 * distance measure.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl.Movement
{
    public interface IPathNode
    {
        Vector3 TargetPosition { get; }

        bool HasTargetRotation { get; }

        Quaternion TargetRotation { get; }

        float Distance(Vector3 pos);
    }
}
