// Stand-in for the Unity engine: Random, Unity's xorshift128 generator with its ranges and shapes.
using System;

namespace UnityEngine
{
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
        private static int _seed;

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

        public static void InitState(int seed)
        {
            _seed = seed;
            _state = Seeded(unchecked((uint)seed));
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return _seed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { return _state; }
            set { _state = value; }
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

        public static Vector3 onUnitSphere
        {
            get
            {
                var z = Range(-1f, 1f);
                var angle = Range(0f, 2f * Mathf.PI);
                var r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                var direction = onUnitSphere;
                return direction * (float)Math.Pow(NextFloat(), 1.0 / 3.0);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = Range(0f, 2f * Mathf.PI);
                var radius = (float)Math.Sqrt(NextFloat());
                return new Vector2(radius * (float)Math.Cos(angle), radius * (float)Math.Sin(angle));
            }
        }

        public static Quaternion rotation
        {
            get { return rotationUniform; }
        }

        public static Quaternion rotationUniform
        {
            get
            {
                // Shoemake's uniform random rotation
                var u1 = NextFloat();
                var u2 = Range(0f, 2f * Mathf.PI);
                var u3 = Range(0f, 2f * Mathf.PI);
                var a = (float)Math.Sqrt(1f - u1);
                var b = (float)Math.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3)));
            }
        }
    }
}
