// Stand-in for the Unity engine: Rect, a 2D rectangle given by position and size.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Rect, this struct has no position property, no zero and no Contains,
    /// Overlaps, MinMaxRect or NormalizedToPoint, so code that calls any of these does not build
    /// against this stub.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float _xMin;
        private float _yMin;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _xMin = x;
            _yMin = y;
            _width = width;
            _height = height;
        }

        public float x
        {
            get { return _xMin; }
            set { _xMin = value; }
        }

        public float y
        {
            get { return _yMin; }
            set { _yMin = value; }
        }

        public float width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        public Vector2 size
        {
            get { return new Vector2(_width, _height); }
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        public Vector2 center
        {
            get { return new Vector2(_xMin + _width / 2f, _yMin + _height / 2f); }
            set
            {
                _xMin = value.x - _width / 2f;
                _yMin = value.y - _height / 2f;
            }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
            set
            {
                xMin = value.x;
                yMin = value.y;
            }
        }

        public Vector2 max
        {
            get { return new Vector2(xMax, yMax); }
            set
            {
                xMax = value.x;
                yMax = value.y;
            }
        }

        public float xMin
        {
            get { return _xMin; }
            set
            {
                var oldXMax = xMax;
                _xMin = value;
                _width = oldXMax - _xMin;
            }
        }

        public float yMin
        {
            get { return _yMin; }
            set
            {
                var oldYMax = yMax;
                _yMin = value;
                _height = oldYMax - _yMin;
            }
        }

        public float xMax
        {
            get { return _xMin + _width; }
            set { _width = value - _xMin; }
        }

        public float yMax
        {
            get { return _yMin + _height; }
            set { _height = value - _yMin; }
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs._xMin == rhs._xMin && lhs._yMin == rhs._yMin && lhs._width == rhs._width && lhs._height == rhs._height;
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Rect))
            {
                return false;
            }
            return Equals((Rect)other);
        }

        public bool Equals(Rect other)
        {
            return _xMin.Equals(other._xMin) && _yMin.Equals(other._yMin) && _width.Equals(other._width) && _height.Equals(other._height);
        }

        public override int GetHashCode()
        {
            return _xMin.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_yMin.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return ToString("F2");
        }

        public string ToString(string format)
        {
            return string.Format("(x:{0}, y:{1}, width:{2}, height:{3})", Mathf.Format(_xMin, format), Mathf.Format(_yMin, format), Mathf.Format(_width, format), Mathf.Format(_height, format));
        }
    }
}
