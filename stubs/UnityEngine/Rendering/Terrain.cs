// Stand-in for the Unity engine: Terrain, which keeps its level-of-detail settings; nothing is drawn.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        private float _heightmapPixelError = 5f;
        private float _detailObjectDensity = 1f;
        private float _detailObjectDistance = 80f;

        public float heightmapPixelError
        {
            get { return _heightmapPixelError; }
            set { _heightmapPixelError = value; }
        }

        public float detailObjectDensity
        {
            get { return _detailObjectDensity; }
            set { _detailObjectDensity = value; }
        }

        public float detailObjectDistance
        {
            get { return _detailObjectDistance; }
            set { _detailObjectDistance = value; }
        }
    }
}
