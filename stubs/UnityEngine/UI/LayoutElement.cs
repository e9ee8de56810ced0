// Stand-in for the Unity engine: LayoutElement, the sizes an element asks of its layout group; kept, no layout is computed here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        private float _minWidth = -1f;
        private float _minHeight = -1f;
        private float _preferredWidth = -1f;
        private float _preferredHeight = -1f;
        private float _flexibleWidth = -1f;
        private float _flexibleHeight = -1f;

        public virtual float minWidth
        {
            get { return _minWidth; }
            set { _minWidth = value; }
        }

        public virtual float minHeight
        {
            get { return _minHeight; }
            set { _minHeight = value; }
        }

        public virtual float preferredWidth
        {
            get { return _preferredWidth; }
            set { _preferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return _preferredHeight; }
            set { _preferredHeight = value; }
        }

        public virtual float flexibleWidth
        {
            get { return _flexibleWidth; }
            set { _flexibleWidth = value; }
        }

        public virtual float flexibleHeight
        {
            get { return _flexibleHeight; }
            set { _flexibleHeight = value; }
        }
    }
}
