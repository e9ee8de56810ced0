// Stand-in for the Unity engine: Plane, a normal and a distance from the origin, with ray casts and sides.

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = Vector3.Normalize(inNormal);
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            _normal = Vector3.Normalize(inNormal);
            _distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            _distance = -Vector3.Dot(_normal, a);
        }

        public Vector3 normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public Plane flipped { get { return new Plane(-_normal, -_distance); } }

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = Vector3.Normalize(inNormal);
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
        {
            _normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            _distance = -Vector3.Dot(_normal, a);
        }

        public void Flip()
        {
            _normal = -_normal;
            _distance = -_distance;
        }

        public void Translate(Vector3 translation)
        {
            _distance += Vector3.Dot(_normal, translation);
        }

        public static Plane Translate(Plane plane, Vector3 translation)
        {
            return new Plane(plane._normal, plane._distance + Vector3.Dot(plane._normal, translation));
        }

        public Vector3 ClosestPointOnPlane(Vector3 point)
        {
            var pointToPlaneDistance = Vector3.Dot(_normal, point) + _distance;
            return point - _normal * pointToPlaneDistance;
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance;
        }

        public bool GetSide(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance > 0f;
        }

        public bool SameSide(Vector3 inPt0, Vector3 inPt1)
        {
            var d0 = GetDistanceToPoint(inPt0);
            var d1 = GetDistanceToPoint(inPt1);
            return (d0 > 0f && d1 > 0f) || (d0 <= 0f && d1 <= 0f);
        }

        public bool Raycast(Ray ray, out float enter)
        {
            var vdot = Vector3.Dot(ray.direction, _normal);
            var ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString()
        {
            return ToString("F1");
        }

        public string ToString(string format)
        {
            return string.Format("(normal:{0}, distance:{1})", _normal.ToString(format), Mathf.Format(_distance, format));
        }
    }
}
