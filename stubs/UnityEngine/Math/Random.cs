// Stand-in for the Unity engine: Random, Unity's xorshift128 generator with its ranges.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Random, this class has no InitState method or state property, so its sequence
    /// can be neither reseeded nor saved and restored from outside.
    /// </summary>
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static State _state = Seeded(unchecked((uint)Environment.TickCount ^ (uint)Guid.NewGuid().GetHashCode()));

        private static State Seeded(uint seed)
        {
            var s = new State();
            unchecked
            {
                s.s0 = seed;
                s.s1 = s.s0 * 1812433253u + 1u;
                s.s2 = s.s1 * 1812433253u + 1u;
                s.s3 = s.s2 * 1812433253u + 1u;
            }
            return s;
        }

        private static uint NextUInt()
        {
            var t = _state.s0 ^ (_state.s0 << 11);
            _state.s0 = _state.s1;
            _state.s1 = _state.s2;
            _state.s2 = _state.s3;
            _state.s3 = _state.s3 ^ (_state.s3 >> 19) ^ (t ^ (t >> 8));
            return _state.s3;
        }

        private static float NextFloat()
        {
            // 23 random mantissa bits mapped onto [0, 1], both ends included
            return (NextUInt() & 0x007FFFFFu) * (1f / 8388607f);
        }

        public static float value { get { return NextFloat(); } }

        public static float Range(float min, float max)
        {
            var t = NextFloat();
            return min + (max - min) * t;
        }

        public static int Range(int min, int max)
        {
            if (min < max)
            {
                var dif = unchecked((uint)(max - min));
                return unchecked(min + (int)(NextUInt() % dif));
            }
            if (min > max)
            {
                var dif = unchecked((uint)(min - max));
                return unchecked(min - (int)(NextUInt() % dif));
            }
            return min;
        }
    }
}
