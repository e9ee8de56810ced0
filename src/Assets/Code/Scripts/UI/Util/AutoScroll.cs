/*
 * LateUpdate scrolls only when the event system's selection changes, while ForceUpdate scrolls for
 * the current selection at once. Scrolling takes the selected rect's corners in viewport space and
 * shifts the content by the smallest amount that brings them inside, on each axis the scroll rect
 * allows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    // Scrolls its scroll rect so that the selected element of the content is inside the viewport.
    [RequireComponent(typeof(ScrollRect))]
    public class AutoScroll : MonoBehaviour
    {
        private ScrollRect _scrollRect;
        private GameObject _lastSelected;

        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
        }

        private void LateUpdate()
        {
            var selected = CurrentSelection;
            if (selected != _lastSelected)
            {
                _lastSelected = selected;
                ScrollToSelection();
            }
        }

        public void ForceUpdate()
        {
            _lastSelected = CurrentSelection;
            ScrollToSelection();
        }

        private GameObject CurrentSelection
        {
            get { return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null; }
        }

        private void ScrollToSelection()
        {
            if (_scrollRect == null)
            {
                // ForceUpdate can run before Awake, for example on an inactive object, so the
                // scroll rect is fetched here as well.
                _scrollRect = GetComponent<ScrollRect>();
            }
            var content = _scrollRect.content;
            var selected = _lastSelected != null ? _lastSelected.transform as RectTransform : null;
            // Only descendants of the content are scrolled to; other selections are ignored.
            if (content == null || selected == null || !selected.IsChildOf(content))
            {
                return;
            }

            // Without a viewport, the scroll rect's own rect serves as the view.
            var view = _scrollRect.viewport != null ? _scrollRect.viewport : (RectTransform)_scrollRect.transform;
            var corners = new Vector3[4];
            selected.GetWorldCorners(corners);
            var min = view.InverseTransformPoint(corners[0]);
            var max = min;
            // Min and max over all four corners give the bounds even when the element is rotated
            // or scaled.
            for (int i = 1; i < 4; i++)
            {
                var corner = view.InverseTransformPoint(corners[i]);
                min = Vector3.Min(min, corner);
                max = Vector3.Max(max, corner);
            }

            var viewRect = view.rect;
            var offset = Vector3.zero;
            if (_scrollRect.horizontal)
            {
                offset.x = GetOffset(min.x, max.x, viewRect.xMin, viewRect.xMax);
            }
            if (_scrollRect.vertical)
            {
                offset.y = GetOffset(min.y, max.y, viewRect.yMin, viewRect.yMax);
            }

            if (offset != Vector3.zero)
            {
                // The offset is in view space; TransformVector turns it into world space before
                // the content moves.
                content.position -= view.TransformVector(offset);
            }
        }

        /// <summary>
        /// With a view of -100..100, an item at 80..140 gives 40, so the content moves down and the
        /// item lands at 40..100; an item at -130..-110 gives -30. An item taller than the view is
        /// aligned to the top or right edge, because the max test comes first.
        /// </summary>
        private static float GetOffset(float min, float max, float viewMin, float viewMax)
        {
            if (max > viewMax)
            {
                return max - viewMax;
            }
            if (min < viewMin)
            {
                return min - viewMin;
            }
            return 0f;
        }
    }
}
