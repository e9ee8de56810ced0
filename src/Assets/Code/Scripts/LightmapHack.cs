/*
 * Stores lightmap textures and light probe data in serialized fields and pushes them into
 * LightmapSettings on demand. Activate replaces the scene's lightmap array with one built from
 * Lightmaps in the same order, then restores probes if any were saved. SaveLightprobes and
 * RestoreLightprobes copy each SphericalHarmonicsL2 to and from a flat array of 27 floats.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class LightmapHack : MonoBehaviour
    {
        [System.Serializable]
        public class LightmapTextures
        {
            public Texture2D light;
            public Texture2D dir;
        }

        [System.Serializable]
        public class SphericalHarmonics
        {
            /// <summary>
            /// 3 colour channels times 9 coefficients; channel c, coefficient j is stored at c * 9
            /// + j.
            /// </summary>
            public float[] coefficients = new float[27];
        }

        public LightmapTextures[] Lightmaps;

        public SphericalHarmonics[] Lightprobes;

        public void Activate()
        {
            // load new lightmaps
            LightmapData[] lightmaps = new LightmapData[Lightmaps.Length];
            // Entry i becomes lightmap index i, so the order must match the indices the renderers
            // use.
            for (int i = 0; i < Lightmaps.Length; ++i)
            {
                lightmaps[i] = new LightmapData();
                lightmaps[i].lightmapDir = Lightmaps[i].dir;
                lightmaps[i].lightmapLight = Lightmaps[i].light;
            }

            // The whole array is replaced, so any lightmaps not listed in Lightmaps are dropped.
            LightmapSettings.lightmaps = lightmaps;

            // Without saved probe data the scene's current probes are left untouched.
            if (Lightprobes != null && Lightprobes.Length > 0)
            {
                RestoreLightprobes();
            }
        }

        public void SaveLightprobes()
        {
            // Captures the probes currently loaded in LightmapSettings, one entry per baked probe.
            var probes = LightmapSettings.lightProbes.bakedProbes;
            Lightprobes = new SphericalHarmonics[probes.Length];
            for (var i = 0; i < probes.Length; i++)
            {
                var sh = new SphericalHarmonics();
                for (var channel = 0; channel < 3; channel++)
                    for (var j = 0; j < 9; j++)
                        sh.coefficients[channel * 9 + j] = probes[i][channel, j];
                Lightprobes[i] = sh;
            }
        }

        public void RestoreLightprobes()
        {
            // Rebuilt with the same layout SaveLightprobes wrote, one probe per saved entry.
            var probes = new SphericalHarmonicsL2[Lightprobes.Length];
            for (var i = 0; i < Lightprobes.Length; i++)
            {
                var sh = new SphericalHarmonicsL2();
                for (var channel = 0; channel < 3; channel++)
                    for (var j = 0; j < 9; j++)
                        sh[channel, j] = Lightprobes[i].coefficients[channel * 9 + j];

                probes[i] = sh;
            }

            // Errors from assigning the probes are logged as warnings and not rethrown, so
            // Activate still returns normally.
            try
            {
                LightmapSettings.lightProbes.bakedProbes = probes;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Warning, error when trying to load lightprobes");
                Debug.LogException(e);
            }
        }
    }
}
