// Stand-in for the Unity engine: ScrollRect, moves its content inside its viewport; the normalized positions are read from and written to the content's position.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// Unity exposes this as the settable elasticity property, default 0.1; here it is fixed.
        /// </summary>
        private const float Elasticity = 0.1f;

        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        private RectTransform _content;
        private RectTransform _viewport;
        private bool _horizontal = true;
        private bool _vertical = true;
        private MovementType _movementType = MovementType.Elastic;

        [NonSerialized]
        private Vector2 _velocity;

        [NonSerialized]
        private Bounds _viewBounds;

        [NonSerialized]
        private Bounds _contentBounds;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public RectTransform viewport
        {
            get { return _viewport; }
            set { _viewport = value; }
        }

        public bool horizontal
        {
            get { return _horizontal; }
            set { _horizontal = value; }
        }

        public bool vertical
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        public MovementType movementType
        {
            get { return _movementType; }
            set { _movementType = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private RectTransform ViewRect
        {
            get { return _viewport != null ? _viewport : (RectTransform)transform; }
        }

        private float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            if (_contentBounds.size[axis] <= _viewBounds.size[axis])
            {
                return _viewBounds.min[axis] > _contentBounds.min[axis] ? 1f : 0f;
            }
            return (_viewBounds.min[axis] - _contentBounds.min[axis]) / (_contentBounds.size[axis] - _viewBounds.size[axis]);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (_content == null)
            {
                return;
            }
            UpdateBounds();
            var hiddenLength = _contentBounds.size[axis] - _viewBounds.size[axis];
            var contentBoundsMinPosition = _viewBounds.min[axis] - value * hiddenLength;
            var newLocalPosition = _content.localPosition[axis] + contentBoundsMinPosition - _contentBounds.min[axis];
            var localPosition = _content.localPosition;
            // Unity also raises the scroll rect's value-changed event after such a move; no event
            // is raised in this stub.
            if (Mathf.Abs(localPosition[axis] - newLocalPosition) > 0.01f)
            {
                localPosition[axis] = newLocalPosition;
                _content.localPosition = localPosition;
                _velocity[axis] = 0f;
                UpdateBounds();
            }
        }

        // Brings content that lies outside the viewport back, springing (Elastic) or at once (Clamped).
        protected virtual void LateUpdate()
        {
            if (_content == null)
            {
                return;
            }
            UpdateBounds();
            var offset = CalculateOffset(Vector2.zero);
            if (offset == Vector2.zero && _velocity == Vector2.zero)
            {
                return;
            }
            var position = _content.anchoredPosition;
            // Inside the viewport Unity keeps content moving with inertia, slowing it by the
            // deceleration rate; here the velocity of such an axis is zeroed, so content only
            // moves when it is out of bounds.
            for (var axis = 0; axis < 2; axis++)
            {
                if (_movementType == MovementType.Elastic && offset[axis] != 0f)
                {
                    var speed = _velocity[axis];
                    position[axis] = Mathf.SmoothDamp(_content.anchoredPosition[axis], _content.anchoredPosition[axis] + offset[axis], ref speed, Elasticity, Mathf.Infinity, Time.unscaledDeltaTime);
                    _velocity[axis] = speed;
                }
                else
                {
                    _velocity[axis] = 0f;
                }
            }
            if (_movementType == MovementType.Clamped)
            {
                position += CalculateOffset(position - _content.anchoredPosition);
            }
            SetContentAnchoredPosition(position);
        }

        private void SetContentAnchoredPosition(Vector2 position)
        {
            if (!_horizontal)
            {
                position.x = _content.anchoredPosition.x;
            }
            if (!_vertical)
            {
                position.y = _content.anchoredPosition.y;
            }
            if (position != _content.anchoredPosition)
            {
                _content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        private Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (_movementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Vector2 min = _contentBounds.min;
            Vector2 max = _contentBounds.max;
            if (_horizontal)
            {
                min.x += delta.x;
                max.x += delta.x;
                if (min.x > _viewBounds.min.x)
                {
                    offset.x = _viewBounds.min.x - min.x;
                }
                else if (max.x < _viewBounds.max.x)
                {
                    offset.x = _viewBounds.max.x - max.x;
                }
            }
            if (_vertical)
            {
                min.y += delta.y;
                max.y += delta.y;
                if (max.y < _viewBounds.max.y)
                {
                    offset.y = _viewBounds.max.y - max.y;
                }
                else if (min.y > _viewBounds.min.y)
                {
                    offset.y = _viewBounds.min.y - min.y;
                }
            }
            return offset;
        }

        // The content's bounds in the viewport's space, made at least as large as the viewport towards the content's pivot.
        private void UpdateBounds()
        {
            var viewRect = ViewRect.rect;
            _viewBounds = new Bounds(viewRect.center, viewRect.size);
            _contentBounds = GetContentBounds();
            if (_content == null)
            {
                return;
            }
            var contentSize = _contentBounds.size;
            var contentPosition = _contentBounds.center;
            var excess = _viewBounds.size - contentSize;
            if (excess.x > 0f)
            {
                contentPosition.x -= excess.x * (_content.pivot.x - 0.5f);
                contentSize.x = _viewBounds.size.x;
            }
            if (excess.y > 0f)
            {
                contentPosition.y -= excess.y * (_content.pivot.y - 0.5f);
                contentSize.y = _viewBounds.size.y;
            }
            _contentBounds.size = contentSize;
            _contentBounds.center = contentPosition;
        }

        private Bounds GetContentBounds()
        {
            if (_content == null)
            {
                return new Bounds();
            }
            var corners = new Vector3[4];
            _content.GetWorldCorners(corners);
            var toLocal = ViewRect.worldToLocalMatrix;
            var bounds = new Bounds(toLocal.MultiplyPoint3x4(corners[0]), Vector3.zero);
            for (var i = 1; i < 4; i++)
            {
                bounds.Encapsulate(toLocal.MultiplyPoint3x4(corners[i]));
            }
            return bounds;
        }

        // Nothing drags here; the handlers are there for subclasses to override.
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
