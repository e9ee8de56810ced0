// Stand-in for the Unity engine: Light and LightShadows, a light that keeps its settings; nothing is lit.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        private LightShadows _shadows = LightShadows.None;
        private bool _alreadyLightmapped;

        public LightShadows shadows
        {
            get { return _shadows; }
            set { _shadows = value; }
        }

        public bool alreadyLightmapped
        {
            get { return _alreadyLightmapped; }
            set { _alreadyLightmapped = value; }
        }
    }
}
