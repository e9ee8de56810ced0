// Stand-in for the Unity engine: RectOffset, the four edge offsets of a padding or margin.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        private int _left;
        private int _right;
        private int _top;
        private int _bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            _left = left;
            _right = right;
            _top = top;
            _bottom = bottom;
        }

        public int left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int right
        {
            get { return _right; }
            set { _right = value; }
        }

        public int top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }
    }
}
