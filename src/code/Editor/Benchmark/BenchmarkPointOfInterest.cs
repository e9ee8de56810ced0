/*
 * Tags a scene object as a benchmark point with an Id and a combat type.
 */
using UnityEngine;

namespace Assets.Code.Scripts.Benchmark
{
    public class BenchmarkPointOfInterest : MonoBehaviour
    {
        public string Id;
        public BenchmarkCombatType CombatType;

    }
}
