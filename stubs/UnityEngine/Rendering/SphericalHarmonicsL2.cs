// Stand-in for the Unity engine: SphericalHarmonicsL2, the 27 coefficients (9 for each of red, green and blue) of a light probe.
using System;

namespace UnityEngine.Rendering
{
    public struct SphericalHarmonicsL2
    {
        private float _r0, _r1, _r2, _r3, _r4, _r5, _r6, _r7, _r8;
        private float _g0, _g1, _g2, _g3, _g4, _g5, _g6, _g7, _g8;
        private float _b0, _b1, _b2, _b3, _b4, _b5, _b6, _b7, _b8;

        public float this[int rgb, int coefficient]
        {
            get
            {
                switch (Index(rgb, coefficient))
                {
                    case 0: return _r0;
                    case 1: return _r1;
                    case 2: return _r2;
                    case 3: return _r3;
                    case 4: return _r4;
                    case 5: return _r5;
                    case 6: return _r6;
                    case 7: return _r7;
                    case 8: return _r8;
                    case 9: return _g0;
                    case 10: return _g1;
                    case 11: return _g2;
                    case 12: return _g3;
                    case 13: return _g4;
                    case 14: return _g5;
                    case 15: return _g6;
                    case 16: return _g7;
                    case 17: return _g8;
                    case 18: return _b0;
                    case 19: return _b1;
                    case 20: return _b2;
                    case 21: return _b3;
                    case 22: return _b4;
                    case 23: return _b5;
                    case 24: return _b6;
                    case 25: return _b7;
                    default: return _b8;
                }
            }
            set
            {
                switch (Index(rgb, coefficient))
                {
                    case 0: _r0 = value; break;
                    case 1: _r1 = value; break;
                    case 2: _r2 = value; break;
                    case 3: _r3 = value; break;
                    case 4: _r4 = value; break;
                    case 5: _r5 = value; break;
                    case 6: _r6 = value; break;
                    case 7: _r7 = value; break;
                    case 8: _r8 = value; break;
                    case 9: _g0 = value; break;
                    case 10: _g1 = value; break;
                    case 11: _g2 = value; break;
                    case 12: _g3 = value; break;
                    case 13: _g4 = value; break;
                    case 14: _g5 = value; break;
                    case 15: _g6 = value; break;
                    case 16: _g7 = value; break;
                    case 17: _g8 = value; break;
                    case 18: _b0 = value; break;
                    case 19: _b1 = value; break;
                    case 20: _b2 = value; break;
                    case 21: _b3 = value; break;
                    case 22: _b4 = value; break;
                    case 23: _b5 = value; break;
                    case 24: _b6 = value; break;
                    case 25: _b7 = value; break;
                    default: _b8 = value; break;
                }
            }
        }

        private static int Index(int rgb, int coefficient)
        {
            // Each index is checked on its own, so (0, 9) throws here. Unity checks only rgb * 9 +
            // coefficient, so there it reads green's first coefficient.
            if (rgb < 0 || rgb > 2 || coefficient < 0 || coefficient > 8)
            {
                throw new IndexOutOfRangeException("Invalid index!");
            }
            return rgb * 9 + coefficient;
        }
    }
}
