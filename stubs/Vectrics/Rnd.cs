// Stand-in for Vectrics: Rnd, random draws from Unity's generator.
using System.Collections.Generic;
using System.Linq;

namespace Vectrics
{
    public static class Rnd
    {
        // One element of the sequence, each as likely; the default value for an empty one.
        public static T Draw<T>(IEnumerable<T> items)
        {
            var list = items.ToList();
            if (list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
