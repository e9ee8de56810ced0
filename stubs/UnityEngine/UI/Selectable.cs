// Stand-in for the Unity engine: Selectable, a UI element that can be interactable, selected, pressed and navigated to.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> _selectables = new List<Selectable>();

        private Navigation _navigation = Navigation.defaultNavigation;
        private ColorBlock _colors = ColorBlock.defaultColorBlock;
        private bool _interactable = true;

        [NonSerialized]
        private bool _isPointerInside;

        [NonSerialized]
        private bool _isPointerDown;

        [NonSerialized]
        private bool _hasSelection;

        protected enum SelectionState
        {
            Normal = 0,
            Highlighted = 1,
            Pressed = 2,
            Disabled = 3
        }

        public Navigation navigation
        {
            get { return _navigation; }
            set { _navigation = value; }
        }

        public ColorBlock colors
        {
            get { return _colors; }
            set { _colors = value; }
        }

        public bool interactable
        {
            get { return _interactable; }
            set
            {
                if (_interactable == value)
                {
                    return;
                }
                _interactable = value;
                if (!_interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                EvaluateAndTransition(false);
            }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (_isPointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (_hasSelection || _isPointerInside)
                {
                    return SelectionState.Highlighted;
                }
                return SelectionState.Normal;
            }
        }

        /// <summary>
        /// Gives only the element's own flag; Unity's Selectable also returns false when an
        /// enclosing CanvasGroup blocks interaction, which this stub never checks, so
        /// currentSelectionState, FindSelectable and OnPointerDown here treat such an element as
        /// interactable.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _selectables.Add(this);
            EvaluateAndTransition(true);
        }

        /// <summary>
        /// Only the pointer and selection flags are cleared; Unity's Selectable also resets its
        /// transition instantly to the normal look when disabled, which has no counterpart here
        /// since DoStateTransition draws nothing.
        /// </summary>
        protected override void OnDisable()
        {
            _selectables.Remove(this);
            _isPointerInside = false;
            _isPointerDown = false;
            _hasSelection = false;
            base.OnDisable();
        }

        // Transitions are what the element looks like in a state; nothing is drawn here.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        private void EvaluateAndTransition(bool instant)
        {
            if (IsActive())
            {
                DoStateTransition(currentSelectionState, instant);
            }
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (_navigation.mode == Navigation.Mode.Explicit)
            {
                return _navigation.selectOnLeft;
            }
            if ((_navigation.mode & Navigation.Mode.Horizontal) != 0)
            {
                return FindSelectable(transform.rotation * Vector3.left);
            }
            return null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (_navigation.mode == Navigation.Mode.Explicit)
            {
                return _navigation.selectOnRight;
            }
            if ((_navigation.mode & Navigation.Mode.Horizontal) != 0)
            {
                return FindSelectable(transform.rotation * Vector3.right);
            }
            return null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (_navigation.mode == Navigation.Mode.Explicit)
            {
                return _navigation.selectOnUp;
            }
            if ((_navigation.mode & Navigation.Mode.Vertical) != 0)
            {
                return FindSelectable(transform.rotation * Vector3.up);
            }
            return null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (_navigation.mode == Navigation.Mode.Explicit)
            {
                return _navigation.selectOnDown;
            }
            if ((_navigation.mode & Navigation.Mode.Vertical) != 0)
            {
                return FindSelectable(transform.rotation * Vector3.down);
            }
            return null;
        }

        // The enabled, interactable Selectable that lies most in the direction from this one's edge, nearer ones first.
        private Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            var localDir = Quaternion.Inverse(transform.rotation) * dir;
            var pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
            var maxScore = float.NegativeInfinity;
            Selectable bestPick = null;
            foreach (var selectable in _selectables)
            {
                if (selectable == this || selectable == null)
                {
                    continue;
                }
                if (!selectable.IsInteractable() || selectable.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                var selectableRect = selectable.transform as RectTransform;
                var center = selectableRect != null ? (Vector3)selectableRect.rect.center : Vector3.zero;
                var toSelectable = selectable.transform.TransformPoint(center) - pos;
                var dot = Vector3.Dot(dir, toSelectable);
                if (dot <= 0f)
                {
                    continue;
                }
                var score = dot / toSelectable.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = selectable;
                }
            }
            return bestPick;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }
            if (dir != Vector2.zero)
            {
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }
            var r = rect.rect;
            return r.center + Vector2.Scale(r.size, dir * 0.5f);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && _navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            _isPointerDown = true;
            EvaluateAndTransition(false);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _isPointerDown = false;
            EvaluateAndTransition(false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _isPointerInside = true;
            EvaluateAndTransition(false);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _isPointerInside = false;
            EvaluateAndTransition(false);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            _hasSelection = true;
            EvaluateAndTransition(false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            _hasSelection = false;
            EvaluateAndTransition(false);
        }
    }
}
