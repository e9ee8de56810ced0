// Stand-in for the Unity engine: EventSystem, the current one of the enabled event systems and the selected GameObject it sends Select and Deselect to.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();

        private bool _sendNavigationEvents = true;

        [NonSerialized]
        private GameObject _currentSelected;

        [NonSerialized]
        private bool _selectionGuard;

        [NonSerialized]
        private bool _moduleActivated;

        [NonSerialized]
        private BaseEventData _dummyData;

        /// <summary>
        /// Unity also lets code set current; here it can only be read, and it is always the first
        /// event system that is still enabled.
        /// </summary>
        public static EventSystem current
        {
            get { return _eventSystems.Count > 0 ? _eventSystems[0] : null; }
        }

        public bool sendNavigationEvents
        {
            get { return _sendNavigationEvents; }
            set { _sendNavigationEvents = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return _currentSelected; }
        }

        internal bool alreadySelecting
        {
            get { return _selectionGuard; }
        }

        private BaseEventData BaseEventDataCache
        {
            get
            {
                if (_dummyData == null)
                {
                    _dummyData = new BaseEventData(this);
                }
                return _dummyData;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, BaseEventDataCache);
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            _selectionGuard = true;
            if (selected == _currentSelected)
            {
                _selectionGuard = false;
                return;
            }
            ExecuteEvents.Execute<IDeselectHandler>(_currentSelected, h => h.OnDeselect(pointer));
            _currentSelected = selected;
            ExecuteEvents.Execute<ISelectHandler>(_currentSelected, h => h.OnSelect(pointer));
            _selectionGuard = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }

        // The input module that goes with every event system selects the first selected object when it becomes active.
        protected virtual void Update()
        {
            if (current != this || _moduleActivated)
            {
                return;
            }
            _moduleActivated = true;
            // Since _currentSelected is passed back in, this call meets the equal-selection return
            // and sends no events; Unity's input module instead selects firstSelectedGameObject
            // when nothing is selected, and this stub has no such field.
            SetSelectedGameObject(_currentSelected);
        }
    }
}
