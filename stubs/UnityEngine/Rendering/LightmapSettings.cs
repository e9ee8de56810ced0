// Stand-in for the Unity engine: LightmapSettings, the lightmaps and light probes in use; no scene bakes any here, so there are no probes.
namespace UnityEngine
{
    public static class LightmapSettings
    {
        private static LightmapData[] _lightmaps = new LightmapData[0];

        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])_lightmaps.Clone(); }
            set { _lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }

        public static LightProbes lightProbes { get; set; }
    }
}
