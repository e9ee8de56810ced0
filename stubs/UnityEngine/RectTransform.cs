// Stand-in for the Unity engine: RectTransform, a Transform with a rectangle anchored in its parent's.
namespace UnityEngine
{
    /// <summary>
    /// Stores localPosition and derives anchoredPosition from the parent's current rect, so
    /// resizing a parent leaves its children in place. In Unity the anchoredPosition is kept and
    /// children move with their anchors.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        private Rect ParentRect
        {
            get
            {
                var parentRect = parent as RectTransform;
                return parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = ParentRect;
                var anchor = new Vector2(Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
                return parentRect.min + Vector2.Scale(parentRect.size, anchor);
            }
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { var position = anchoredPosition; _anchorMin = value; anchoredPosition = position; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { var position = anchoredPosition; _anchorMax = value; anchoredPosition = position; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                var position = AnchorReference + value;
                localPosition = new Vector3(position.x, position.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                var size = _sizeDelta + Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (var i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }
}
