// Stand-in for the Unity engine: LightProbes, the baked coefficients of a scene's light probes.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class LightProbes : Object
    {
        /// <summary>
        /// Nothing here fills this array, so reading bakedProbes, or setting it to a non-null
        /// array, throws a NullReferenceException in this stub, whereas Unity's gives the
        /// coefficients of the scene's baked probes.
        /// </summary>
        private SphericalHarmonicsL2[] _bakedProbes;

        public SphericalHarmonicsL2[] bakedProbes
        {
            get { return (SphericalHarmonicsL2[])_bakedProbes.Clone(); }
            set
            {
                if (value == null || value.Length != _bakedProbes.Length)
                {
                    Debug.LogError("Coefficients array must have the same number of elements as there are light probes.");
                    return;
                }
                _bakedProbes = (SphericalHarmonicsL2[])value.Clone();
            }
        }
    }
}
