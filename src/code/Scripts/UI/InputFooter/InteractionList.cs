/*
 * Keeps a list of on-screen interaction prompts. Each prompt pairs an input layer and action with
 * a command, a localization key, an optional hold duration and an instantiated widget. Adding a
 * prompt creates its widget under the parent and moves it onto the parent's layer; removing it
 * destroys the widget. Placement is either a fixed anchor point on this RectTransform or an
 * IAnchor that UpdateAnchor applies to Root. UpdateAnchor and UpdateWidgets refresh only when
 * called.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util.Anchors;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    public class InteractionListElement
    {
        public readonly IInputLayer Layer;
        public readonly InputAction Action;
        public readonly string      Command;
        public readonly string      LocaKey;

        public readonly float PressDuration;

        public InteractionListElementWidget Widget;

        public InteractionListElement(IInputLayer layer, InputAction action, string command, string locaKey,
            float pressDuration, InteractionListElementWidget widget)
        {
            Layer = layer;
            Action = action;
            Command = command;
            LocaKey = locaKey;
            PressDuration = pressDuration;
            Widget = widget;
            // Gives the widget a back-reference to this element.
            widget.Element = this;
        }

        /// <summary>
        /// A PressDuration of 0 means a plain press; any other value, even a negative one, turns on
        /// hold-time tracking.
        /// </summary>
        public bool RememberTimePressed => PressDuration != 0.0f;

        public float TimePressed
        {
            // Returns 0 unless tracking is on and the layer remembers the press time for this
            // action.
            get { return RememberTimePressed && Layer.RemembersTimePressed(Action) ? Layer.GetTimePressed(Action) : 0.0f; }
        }

        public bool IsPressed => Layer.IsActionActive(Action);
    }

    public class InteractionList : MonoBehaviour
    {
        public InteractionListElementWidget InteractionListElementPrefab;
        public RectTransform                InteractionListElementParent;
        public GameObject                   Root;


        private IAnchor                      _anchor;
        private List<InteractionListElement> _elements = new List<InteractionListElement>();

        public List<InteractionListElement> Elements { get { return _elements; } }

        private RectTransform RectTransform { get { return (transform as RectTransform); } }

        public void SetAnchor(float x, float y)
        {
            // Clears any IAnchor first, so UpdateAnchor stops moving Root, then pins both anchor
            // min and max to one point.
            RemoveAnchor();
            var anchorPostion = new Vector2(x, y);
            RectTransform.anchorMin = anchorPostion;
            RectTransform.anchorMax = anchorPostion;
        }

        public void UpdateAnchor()
        {
            if (_anchor != null)
            {
                _anchor.UpdateTransform(Root.transform);
            }
        }

        public void SetPivot(float x, float y)
        {
            RectTransform.pivot = new Vector2(x, y);
        }

        public void SetAnchor(IAnchor anchor)
        {
            // RemoveAnchor also resets the anchors to the centre, so the stored IAnchor starts
            // from a centred layout.
            RemoveAnchor();
            _anchor = anchor;
        }

        public void RemoveAnchor()
        {
            _anchor = null;
            var anchor = new Vector2(0.5f, 0.5f);
            RectTransform.anchorMin = anchor;
            RectTransform.anchorMax = anchor;
        }

        public InteractionListElement AddInteractionListElement(IInputLayer layer, InputAction action, string command, string locaKey, float pressDuration = 0f)
        {
            var element = Create(layer, action, command, locaKey, pressDuration);
            _elements.Add(element);
            return element;
        }

        public void RemoveInteractionListElement(InputAction action, string command, string locaKey)
        {
            // Matches on action, command and key but not on layer; only the first match is removed
            // and its widget destroyed.
            var element = _elements.Find(e => e.Action == action && e.Command == command && e.LocaKey == locaKey);
            if (element == null)
            {
                Debug.LogError($"Could not find element {action}, {command}, {locaKey} in InteractionList");
            }
            else
            {
                _elements.Remove(element);
                Object.Destroy(element.Widget.gameObject);
            }
        }

        private InteractionListElement Create(IInputLayer layer, InputAction action, string command, string locaKey,
            float pressDuration)
        {
            var element =
                UserInterfaceManager.InstantiateUIElement(InteractionListElementPrefab, InteractionListElementParent);
            //set the layer to the one of the parent which should be UI
            foreach (var tr in element.gameObject.GetComponentsInChildren<Transform>())
            {
                // GetComponentsInChildren includes the widget's own transform, so the root also
                // takes the parent's layer; inactive children are not included.
                tr.gameObject.layer = InteractionListElementParent.gameObject.layer;
            }

            var interactionListElement =
                new InteractionListElement(layer, action, command, locaKey, pressDuration, element);
            return interactionListElement;
        }

        public void UpdateWidgets()
        {
            foreach (var element in Elements)
            {
                element.Widget.UpdateWidget();
            }
        }
    }
}
