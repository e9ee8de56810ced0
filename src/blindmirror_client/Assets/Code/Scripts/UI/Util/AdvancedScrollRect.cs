/*
 * Adds four optional step buttons to a scroll view. Start wires each assigned button's click to
 * the matching Move method. Every LateUpdate shows a button pair only while content overflows the
 * viewport on that axis, and enables each button only while content still extends past the
 * viewport edge in its direction. Each Move method shifts the normalized scroll position by
 * MoveSpeed divided by the content's child count. The shift is clamped to 0..1 unless movement is
 * Unrestricted. Outside play mode every check returns true, so the buttons stay visible while
 * editing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    public class AdvancedScrollRect : NoSwipeScrollRect
    {
        public Button MoveUpButton;
        public Button MoveDownButton;
        public Button MoveLeftButton;
        public Button MoveRightButton;

        /// <summary>
        /// Scroll step in child-sized shares of the normalized range: with 1.0 and 4 children, one
        /// click moves 0.25.
        /// </summary>
        public float MoveSpeed = 1.0f;

        Bounds m_contentBounds;
        Bounds m_viewBounds;

        protected override void Start()
        {
            base.Start();
            // Each button is optional, and only assigned ones get a listener.
            if (MoveUpButton != null)
                MoveUpButton.onClick.AddListener(MoveUp);
            if (MoveDownButton != null)
                MoveDownButton.onClick.AddListener(MoveDown);
            if (MoveLeftButton != null)
                MoveLeftButton.onClick.AddListener(MoveLeft);
            if (MoveRightButton != null)
                MoveRightButton.onClick.AddListener(MoveRight);
        }

        protected override void LateUpdate()
        {
            // Runs the base first so the checks below see the content position applied this frame.
            base.LateUpdate();
            if(MoveUpButton != null)
            {
                MoveUpButton.gameObject.SetActive(scrollingVerticalNeeded);
                MoveUpButton.interactable = scrollingUpNeeded;
            }
            if (MoveDownButton != null)
            {
                MoveDownButton.gameObject.SetActive(scrollingVerticalNeeded);
                MoveDownButton.interactable = scrollingDownNeeded;
            }
            if (MoveLeftButton != null)
            {
                MoveLeftButton.gameObject.SetActive(scrollingHorizontalNeeded);
                MoveLeftButton.interactable = scrollingLeftNeeded;
            }
            if (MoveRightButton != null)
            {
                MoveRightButton.gameObject.SetActive(scrollingHorizontalNeeded);
                MoveRightButton.interactable = scrollingRightNeeded;
            }
        }

        /// <summary>
        /// Maps a point from content local space to viewport local space by way of world space.
        /// </summary>
        Vector3 TransformContentPointToViewport(Vector3 localPoint)
        {
            return viewport.InverseTransformPoint(content.TransformPoint(localPoint));
        }

        /// <summary>
        /// Overflow test: content height minus twice the button height must exceed viewport height
        /// by more than 0.01. It measures the up button, or the down button if up is unassigned.
        /// Example: content 500, button 40, viewport 400 gives 420 &gt; 400.01, so the pair is
        /// shown.
        /// </summary>
        bool scrollingVerticalNeeded
        {
            get
            {
                if (UnityEngine.Application.isPlaying)
                    return content.sizeDelta.y - 2 * ((MoveUpButton != null ? MoveUpButton : MoveDownButton).transform as RectTransform).sizeDelta.y > viewport.sizeDelta.y + 0.01f;
                return true;
            }
        }
        bool scrollingHorizontalNeeded
        {
            get
            {
                if (UnityEngine.Application.isPlaying)
                    return content.sizeDelta.x - 2 * ((MoveRightButton != null ? MoveRightButton : MoveLeftButton).transform as RectTransform).sizeDelta.x > viewport.sizeDelta.x + 0.01f;
                return true;
            }
        }

        /// <summary>
        /// True while the content's top edge in world space sits at least 0.01 above the viewport's
        /// top edge, meaning more content lies above.
        /// </summary>
        bool scrollingUpNeeded
        {
            get
            {
                if (UnityEngine.Application.isPlaying)
                    return content.TransformPoint(content.rect.max).y >= viewport.TransformPoint(viewport.rect.max).y + 0.01f;
                return true;
            }
        }

        /// <summary>
        /// Mirrors the up check on the bottom edges.
        /// </summary>
        bool scrollingDownNeeded
        {
            get
            {
                if (UnityEngine.Application.isPlaying)
                    return content.TransformPoint(content.rect.min).y <= viewport.TransformPoint(viewport.rect.min).y - 0.01f;
                return true;
            }
        }

        /// <summary>
        /// Same tests on the x axis, right edges here and left edges below.
        /// </summary>
        bool scrollingRightNeeded
        {
            get
            {
                if (UnityEngine.Application.isPlaying)
                    return content.TransformPoint(content.rect.max).x >= viewport.TransformPoint(viewport.rect.max).x + 0.01f;
                return true;
            }
        }

        bool scrollingLeftNeeded
        {
            get
            {
                if (UnityEngine.Application.isPlaying)
                    return content.TransformPoint(content.rect.min).x <= viewport.TransformPoint(viewport.rect.min).x - 0.01f;
                return true;
            }
        }

        public void MoveUp()
        {
            // Returns when the axis is disabled or content has no children, which also avoids
            // dividing by zero.
            if (!vertical || content.childCount == 0)
                return;

            // Normalized 1 is the top, so moving up adds. Example: with 5 children at 0.4, this
            // gives 0.6.
            verticalNormalizedPosition = verticalNormalizedPosition + MoveSpeed / content.childCount;
            // Elastic and Clamped movement keep the position inside 0..1. Unrestricted may leave
            // it.
            if (movementType != MovementType.Unrestricted)
                verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition);
        }

        public void MoveDown()
        {
            if (!vertical || content.childCount == 0)
                return;

            verticalNormalizedPosition = verticalNormalizedPosition - MoveSpeed / content.childCount;
            if (movementType != MovementType.Unrestricted)
                verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition);
        }

        public void MoveRight()
        {
            if (!horizontal || content.childCount == 0)
                return;

            // Normalized 0 is the left edge, so moving right adds and moving left subtracts.
            horizontalNormalizedPosition = horizontalNormalizedPosition + MoveSpeed / content.childCount;
            if (movementType != MovementType.Unrestricted)
                horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition);
        }

        public void MoveLeft()
        {
            if (!horizontal || content.childCount == 0)
                return;

            horizontalNormalizedPosition = horizontalNormalizedPosition - MoveSpeed / content.childCount;
            if (movementType != MovementType.Unrestricted)
                horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition);
        }
    }
}
