/*
 * Data placed on trigger volumes: the move type and a normalized speed cap for the region.
 */
using GalsaNia.GameCoreLib.Sequence.Enums;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    public class MovementRestrictionRegion : MonoBehaviour
    {
        public MoveType MoveType;
        public float MaxSpeedNormalized = 1f;
    }
}
