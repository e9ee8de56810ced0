// Stand-in for the Unity engine: RenderSettings, the scene's lighting settings, kept and read back.
namespace UnityEngine
{
    public static class RenderSettings
    {
        private static float _ambientIntensity = 1f;

        public static Material skybox { get; set; }

        public static float ambientIntensity
        {
            get { return _ambientIntensity; }
            set { _ambientIntensity = value; }
        }
    }
}
