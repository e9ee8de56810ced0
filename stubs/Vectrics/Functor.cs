// Stand-in for Vectrics: Functor, ready-made float functions.
using System;

namespace Vectrics
{
    public static class Functor
    {
        public static Func<float, float> Identity()
        {
            return x => x;
        }
    }
}
