// Stand-in for the Unity engine: Cloth, which keeps its settings; no cloth is simulated.
namespace UnityEngine
{
    public class Cloth : Component
    {
        private bool _enabled = true;
        private bool _useGravity = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool useGravity
        {
            get { return _useGravity; }
            set { _useGravity = value; }
        }
    }
}
