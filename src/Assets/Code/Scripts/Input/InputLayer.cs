/*
 * Keeps one layer's action handlers and footer hints for an input stack run by an IInputManager.
 * Each UpdateInputActions call first sends activation and deactivation edges to the registered
 * handlers and adds up hold times. It then applies the queued unregister requests, and after those
 * the queued register requests. RegisterAction and UnregisterAction only queue InputEntity
 * objects, and a pending request of one kind cancels a matching request of the other kind.
 * UpdateBlocked recomputes a blocked flag from the manager, the active flag and named blockers;
 * that flag zeroes axes, suppresses actions and button clicks, and moves Always footers. The
 * top-layer callbacks switch EventSystem navigation and OnlyTopLayer footers.
 */
using System;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using UnityEngine.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;

/// @brief Input layers are used to manage Input Handling.
///
/// Every new Component which need to handle Input via InputEvents can
/// create an InputLayer via InputManager::CreateLayer and push its handling
/// on top via the InputManager::Push method so that the player can navigate
/// through the new menu.
///
/// # Layer Stacking
///
/// Layers can be stacked onto each other which allows to create intricate
/// input mechanics. Each Layer can determine how to handle input via its PassInput
/// property.
///
///   - KeepInput:    If the input passes a layer with KeepInput==true, this layer
///                   will receive the input as well as the *previous* layer would.
///   - BlockInput:   If the input passes a layer with BlockInput==true, this
///                   layer will be the last layer which will receive the input
///                   and all subsequent layers will not receive it.
///   - KeepAllInput: This is an automatic setting between KeepInput and BlockInput.  Layers
///                   will pass input to all lower layers if there's a normal screen.
///                   If there's a popup, it will block all lower screens.
///   - BlockAllInput: This one does the reverse of KeepAll.  Only the top screens
///                   will get input, no matter what happens on top.
///
/// If KeepInput==true as well as BlockInput==true then the Layer will receive
/// input and subsequent layers will not.
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	public class InputLayer : IInputLayer
	{
	    private IInputManager _manager;
		private IInputFooter _footer;
		/// <summary>
		/// Set true by Push and false by Pop; while false, UpdateBlocked always reports the layer
		/// as blocked.
		/// </summary>
		private bool _active;
		/// <summary>
		/// Set only by OnGetTopLayer and OnLeaveTopLayer; the navigation setter and the footer
		/// methods read it to decide whether to act immediately.
		/// </summary>
		private bool _topLayer;
	    private string _id;
	    /// <summary>
	    /// Pop hands this group to the manager rather than the layer instance itself.
	    /// </summary>
	    private InputLayerGroup _group;
	    private bool _useDefaultNavigation;

		// handler entities waiting for being registered/unregistered
		private List<InputEntity> _handlerToRegister = new List<InputEntity> ();
		private List<InputEntity> _handlerToUnRegister = new List<InputEntity> ();

		// current action handler
		private Dictionary<InputAction, InputEntity> _actionHandler = new Dictionary<InputAction, InputEntity>();
	    /// <summary>
	    /// A set, so adding the same reason twice still needs only one RemoveInputBlocker with that
	    /// reason to clear it.
	    /// </summary>
	    private HashSet<string> _inputBlockers = new HashSet<string>();
	    private List<FooterElement> _footerElements = new List<FooterElement>();

		// click listeners added to buttons, kept so they can be removed again
		private Dictionary<InputEntity, UnityEngine.Events.UnityAction> _buttonListeners = new Dictionary<InputEntity, UnityEngine.Events.UnityAction>();
		/// <summary>
		/// The three PointerDown, PointerUp and PointerExit entries this layer added for an entity,
		/// so they can be taken off a possibly shared EventTrigger later.
		/// </summary>
		private Dictionary<InputEntity, List<EventTrigger.Entry>> _buttonTriggers = new Dictionary<InputEntity, List<EventTrigger.Entry>>();

		/// <summary>
		/// Starts true, so a new layer ignores input until UpdateBlocked first sees it unblocked;
		/// that first transition is also what fires OnGetUnblocked.
		/// </summary>
		private bool _isBlocked = true;

		// remember of time pressed
		private Dictionary<InputAction, float> _timePressed = new Dictionary<InputAction, float>();
		/// <summary>
		/// Holds an entry only while the pointer is down on a button registered with
		/// rememberTimePressed; the entry is added on PointerDown and removed on PointerUp or
		/// PointerExit.
		/// </summary>
		private Dictionary<InputAction, float> _buttonTimePressed = new Dictionary<InputAction, float>();

		/// <summary>
		/// Reused every frame to hold a copy of the handlers before they run.
		/// </summary>
		private List<InputEntity> _tmpEntity = new List<InputEntity>();

		/// <summary>
		/// The layer stays inactive and blocked after construction; it takes input only after Push,
		/// once UpdateBlocked finds nothing blocking it.
		/// </summary>
		public InputLayer(string id, InputLayerGroup group, bool useDefaultNavigation, IInputManager manager, IInputFooter footer, PassInputType passInput = PassInputType.KeepAllInput)
		{
            _id = id;
            _group = group;
            _useDefaultNavigation = useDefaultNavigation;
            _manager = manager;
		    _footer = footer;

		    if (manager == null) Debug.LogWarning("manager null for input layer " + id);

			PassInput = passInput;
		}

		public IInputManager Manager
		{
			get { return _manager; }
		}
						
		public PassInputType PassInput { get; set; }

		public FooterElementType ShowFooterElement { get; set; }

		public bool Active
		{
			get { return _active; }
		}

	    public string Id
	    {
	        get { return _id; }
	    }

	    public InputLayerGroup Group
	    {
	        get { return _group; }
	    }

        public bool UseDefaultNavigation
        {
            get { return _useDefaultNavigation;}
            // Off the top layer the value is only stored; OnGetTopLayer applies it to the
            // EventSystem later.
            set
            {
                _useDefaultNavigation = value; 
                if (_topLayer)
                {
                    EventSystem.current.sendNavigationEvents = _useDefaultNavigation;
                }
            }
        }

	    public void AddInputBlocker(string reason)
	    {
	        _inputBlockers.Add(reason);
	        UpdateBlocked();
	    }

	    public void RemoveInputBlocker(string reason)
	    {
	        _inputBlockers.Remove(reason);
	        UpdateBlocked();
	    }

	    public float GetAxis(InputAxis axis)
	    {
	        // Returns 0 while blocked, whatever the manager reports.
	        if (_isBlocked) return 0;
	        return _manager.GetAxis(axis);
	    }

	    public bool IsActionActive(InputAction action)
	    {
	        if (_isBlocked) return false;
	        // An action also counts as active while its button is held, through the entry in
	        // _buttonTimePressed.
	        return _manager.IsActionActive(action) || _buttonTimePressed.ContainsKey(action);
	    }

	    public bool RemembersTimePressed(InputAction action)
	    {
	        return _timePressed.ContainsKey(action);
	    }

	    /// <summary>
	    /// Returns the larger of the key time and the button time; for example, key 0.4 and button
	    /// 0.7 gives 0.7. A button time alone, with no _timePressed entry, logs the warning and
	    /// returns 0.
	    /// </summary>
	    public float GetTimePressed(InputAction action)
	    {
	        if (_timePressed.ContainsKey(action))
	        {
	            if (_buttonTimePressed.ContainsKey(action))
	            {
	                return Mathf.Max(_timePressed[action], _buttonTimePressed[action]);
	            }
	            else
	            {
	                return _timePressed[action];
	            }
	        }

	        Debug.LogWarning("Cannot get TimePressed for action " + action +
                             " because no current handler has rememberTimePressed set. Please set rememberTimePressed for the corresponding action handler or use RemembersTimePressed(action)");
            return 0;
	    }

	    public void UpdateInputActions(InputMapper input, float deltaTime)
	    {
            // Blocked frames drop all timers, so RemembersTimePressed is false until an unblocked
            // frame writes the entries again.
            if (_isBlocked)
            {
                _timePressed.Clear();
                _buttonTimePressed.Clear();
                return;
            }

            // call current action handler
	        _tmpEntity.Clear();
	        _tmpEntity.AddRange(_actionHandler.Values);
	        for (int i = 0; i < _tmpEntity.Count; i++)
	        {
	            InputEntity inputEntity = _tmpEntity[i];
	            // The handler receives the mapping's handled flag and returns the new value, which
	            // is stored back on the shared mapping.
	            ActionMapping mapping = input.GetActionMapping(inputEntity.action);

	            // The three branches exclude each other, so hold time only grows on frames with no
	            // edge. For example, with a delta of 0.02, the activation frame adds nothing and
	            // each later held frame adds 0.02.
	            if (mapping.Activated)
	            {
	                mapping.HandledActivation = inputEntity.handler(mapping.Action, InputState.Activated, mapping.HandledActivation);
	            } else if (mapping.Deactivated)
	            {
	                mapping.HandledDeactivation = inputEntity.handler(mapping.Action, InputState.Deactivated, mapping.HandledDeactivation);
	            }
                else if (inputEntity.rememberTimePressed)
	            {
	                if (mapping.Active)
	                {
	                    float time;
	                    _timePressed.TryGetValue(inputEntity.action, out time);
	                    _timePressed[inputEntity.action] = time + deltaTime;
	                }
	                else
	                {
	                    // A released action is reset to 0 rather than removed, so
	                    // RemembersTimePressed stays true.
	                    _timePressed[inputEntity.action] = 0;
	                }
	                
	                // Button hold time advances only here, so it does not grow on a frame where
	                // the same action has an edge.
	                if (_buttonTimePressed.ContainsKey(inputEntity.action))
	                {
	                    _buttonTimePressed[inputEntity.action] += deltaTime;

	                }
	                
	            }
	        }

	        // unregister handler if needed
	        if (_handlerToUnRegister.Count > 0)
	        {
	            // Unregistering runs before registering, so swapping the handler for one action
	            // within a single frame frees the key first and avoids the already-registered
	            // warning in _RegisterAction.
	            foreach (InputEntity entity in _handlerToUnRegister)
	            {
	                _UnRegisterAction(entity);
	            }

	            _handlerToUnRegister.Clear();
	        }

	        // register handler if needed
	        if (_handlerToRegister.Count > 0)
	        {
	            foreach (InputEntity entity in _handlerToRegister)
	            {
	                _RegisterAction(entity);
	            }

	            _handlerToRegister.Clear();
	        }
	    }

	    public void UpdateBlocked()
	    {
	        // The layer is blocked if the manager says so, if it is not active, or if any blocker
	        // reason is present.
	        bool blocked = _manager.IsBlocked(this) || !_active || _inputBlockers.Any();

	        // Callbacks fire only on a change of state; calling this again with the same result
	        // does nothing.
	        if (blocked && !_isBlocked)
	        {
	            _isBlocked = blocked;
	            OnGetBlocked();
	        }

            if (!blocked && _isBlocked)
            {
                _isBlocked = blocked;
                OnGetUnblocked();
            }
	    }

	    public void OnGetBlocked()
	    {
            // Only Always footers follow blocking; OnlyTopLayer footers follow the top-layer
            // callbacks instead.
            if (ShowFooterElement == FooterElementType.Always)
	        {
	            _footer.RemoveFooterElements(_footerElements);
	        }
        }

        public void OnGetUnblocked()
        {
            if (ShowFooterElement == FooterElementType.Always)
            {
                _footer.AddFooterElements(_footerElements);
            }
        }

        public void Push()
        {
            _manager.Push(this);
            // _active is set after the manager call, and UpdateBlocked runs last so it sees both
            // changes.
            _active = true;
	        UpdateBlocked();
	    }

        public void Pop()
        {
            _manager.Pop(Group);
            _active = false;
            UpdateBlocked();
	    }

	    public void OnPush()
	    {

	    }

	    public void OnPop()
	    {

	    }

        public void OnGetTopLayer()
        {
            // The log text names OnGetActive although it is written from OnGetTopLayer.
            Debug.Log("InputLayer.OnGetActive: " + _id);
            _topLayer = true;
            // Applies the navigation setting that may have been stored while the layer was not on
            // top.
            EventSystem.current.sendNavigationEvents = _useDefaultNavigation;
            if (ShowFooterElement == FooterElementType.OnlyTopLayer)
            {
                _footer.AddFooterElements(_footerElements);
            }
        }

	    public void OnLeaveTopLayer()
	    {
	        if (ShowFooterElement == FooterElementType.OnlyTopLayer)
	        {
	            _footer.RemoveFooterElements(_footerElements);
	        }
            // The flag is cleared after the footer removal.
            _topLayer = false;
	    }

		/// <summary>
		/// A pending unregister for the action makes this false, even if a new register for the
		/// same action is also queued.
		/// </summary>
		public bool HasAction(InputAction action)
		{
			if (_handlerToUnRegister.Find (delegate(InputEntity ie) {
				return ie.action == action;
			}) != null) {

				// entity is waiting to be unregistered
				return false;
			} else {
				if (_actionHandler.ContainsKey (action)) {

					// entity is already registered
					return true;
				}

				if (_handlerToRegister.Find (delegate(InputEntity ie) {
					return ie.action == action;
				}) != null) {

					// new entitiy already exists
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// If an identical request is waiting to be unregistered, cancelling it keeps the current
        /// entity, and nothing new is queued.
        /// </summary>
        public void RegisterAction(InputAction action, InputActionHandler handler, Button button = null, bool rememberTimePressed = false)
		{
			// check for outstanding unregister
			InputEntity unregister = _handlerToUnRegister.Find (delegate(InputEntity ie) {
				return ie.handler == handler && ie.action == action && ie.button == button && ie.rememberTimePressed == rememberTimePressed;
			});

			if (unregister != null) {
				
				// remove unregister call
				_handlerToUnRegister.Remove(unregister);
			} else {
			    // A pending unregister for the same action, with any handler, allows queuing a
			    // replacement. Without one, an action that is already registered is rejected with
			    // an error.
			    InputEntity same = _handlerToUnRegister.Find(delegate (InputEntity ie){ return ie.action == action; });
                if (same == null && _actionHandler.ContainsKey(action))
                {
                    Debug.LogError("input layer already has action handler for " + action.ToString());
                }
                else
			    {

			        // create input entity
			        InputEntity entity = new InputEntity(action, handler, button, rememberTimePressed);

			        // execute register next update frame
			        _handlerToRegister.Add(entity);
			    }


			}
		}

        /// <summary>
        /// An identical pending register is simply withdrawn. Otherwise the entity registered for
        /// the action is queued, matched by action only, so handler, button and flag need not
        /// agree.
        /// </summary>
        public void UnregisterAction(InputAction action, InputActionHandler handler, Button button = null, bool rememberTimePressed = false)
		{
			// check for outstanding register
			InputEntity register = _handlerToRegister.Find (delegate(InputEntity ie) {
				return ie.handler == handler && ie.action == action && ie.button == button && ie.rememberTimePressed == rememberTimePressed;
			});

			if (register != null) {
				// remove register call
				_handlerToRegister.Remove(register);
			} else {
				if (_actionHandler.ContainsKey (action)) {
					if (!_handlerToUnRegister.Contains (_actionHandler [action]))
						_handlerToUnRegister.Add (_actionHandler [action]);
				} else {
					Debug.LogWarning("Cannot remove action handler. Input layer does not have action handler for " + action.ToString());
				}
			}
		}

		private void _RegisterAction(InputEntity entity)
		{
			if (_actionHandler.ContainsKey(entity.action))
			{
				Debug.LogWarning("Cannot register action " + entity.action + ". Already registered for " + entity.handler.Target);
				return;
			}

	        // Seeding the timer with 0 makes RemembersTimePressed true as soon as the entity is
	        // registered.
	        if (entity.rememberTimePressed && !_timePressed.ContainsKey(entity.action))
	        {
	            _timePressed.Add(entity.action, 0f);
	        }

		    _actionHandler.Add(entity.action, entity);

		    if (entity.button != null)
		    {
		        // add to button directly
		        UnityEngine.Events.UnityAction onClick = delegate ()
		        {
		            if (!_isBlocked)
		            {
		                entity.handler(entity.action, InputState.Activated, false);
		            }
		        };
		        // The delegate is stored so _UnRegisterAction can remove this exact listener.
		        _buttonListeners[entity] = onClick;
		        entity.button.onClick.AddListener(onClick);

		        if (entity.rememberTimePressed)
		        {
		            EventTrigger trigger = entity.button.GetComponent<EventTrigger>();
                    // An EventTrigger already on the button is reused and only gets extra entries.
                    if (trigger == null)
                    {
                        trigger = entity.button.gameObject.AddComponent<EventTrigger>();
                    }


		            AddTrigger(trigger, EventTriggerType.PointerDown, delegate (BaseEventData data) { _buttonTimePressed.Add(entity.action, 0f); });

                    AddTrigger(trigger, EventTriggerType.PointerUp, delegate(BaseEventData data) { if (_buttonTimePressed.ContainsKey(entity.action))
                    { _buttonTimePressed.Remove(entity.action); } });

                    AddTrigger(trigger, EventTriggerType.PointerExit, delegate (BaseEventData data) { if (_buttonTimePressed.ContainsKey(entity.action))
                    { _buttonTimePressed.Remove(entity.action); } });

                    // kept so that unregistering takes the three entries off the trigger again
                    _buttonTriggers[entity] = trigger.triggers.GetRange(trigger.triggers.Count - 3, 3);

                }
            }
        }

	    /// <summary>
	    /// Wraps one callback in a new entry for the given event type and appends it to the
	    /// trigger's list.
	    /// </summary>
	    private void AddTrigger(EventTrigger trigger, EventTriggerType eventId, UnityEngine.Events.UnityAction<BaseEventData> call)
	    {
	        EventTrigger.Entry entry = new EventTrigger.Entry();
	        entry.eventID = eventId;
	        entry.callback.AddListener(call);
	        trigger.triggers.Add(entry);
        }

		private void _UnRegisterAction(InputEntity entity)
		{
			// Compares instances, so an entity that was replaced for the same action is not
			// removed.
			if (_actionHandler[entity.action] != entity) {
				Debug.LogWarning("Cannot unregister input entity. Wrong input entity registered");
				return;
		    }

		    if (entity.button != null)
		    {
		        // just remove from button
		        UnityEngine.Events.UnityAction onClick;
		        if (_buttonListeners.TryGetValue(entity, out onClick))
		        {
		            entity.button.onClick.RemoveListener(onClick);
		            _buttonListeners.Remove(entity);
		        }

		        List<EventTrigger.Entry> entries;
		        if (_buttonTriggers.TryGetValue(entity, out entries))
		        {
		            // Removes only the entries this layer recorded and leaves any other entries on
		            // the trigger in place.
		            entity.button.GetComponent<EventTrigger>().triggers.RemoveAll(entries.Contains);
		            _buttonTriggers.Remove(entity);
		        }
            }

            _actionHandler.Remove(entity.action);

            // Only the key timer is dropped here; _buttonTimePressed is cleared by pointer events
            // or by a blocked frame.
            if (entity.rememberTimePressed)
	        {
	            if (_timePressed.ContainsKey(entity.action))
	            {
	                _timePressed.Remove(entity.action);
	            }
	        }
		}

        public bool HasFooterElement(InputAction action, string locaKey)
        {
            // True only when an element matches both the action and the key.
            return _footerElements.Any(element => element.Action == action && element.LocaKey == locaKey);
        }

        public void AddFooterElement(InputAction action, string locaKey, string defaultText)
        {

            // The element is always stored; it is shown now only when visible under the current
            // mode. Otherwise OnGetTopLayer or OnGetUnblocked shows it later from this list.
            _footerElements.Add(new FooterElement(action, locaKey, defaultText, null, true));

            if (_topLayer && ShowFooterElement == FooterElementType.OnlyTopLayer)
            {
                _footer.AddFooterElement(action, locaKey, defaultText);
                
            }
            else if (!_isBlocked && ShowFooterElement == FooterElementType.Always)
            {
                _footer.AddFooterElement(action, locaKey, defaultText);
            }
        }

        public void RemoveFooterElement(InputAction action, string locaKey)
        {
            // Removes every stored element matching both values, while the footer is told once.
            _footerElements.RemoveAll(element => element.Action == action && element.LocaKey == locaKey);

            if (_topLayer && ShowFooterElement == FooterElementType.OnlyTopLayer)
            {
                _footer.RemoveFooterElement(action, locaKey);
            }
            else if (!_isBlocked && ShowFooterElement == FooterElementType.Always)
            {
                _footer.RemoveFooterElement(action, locaKey);
            }
        }

        public void AddFooterElement(FooterElement element)
        {

            // Keeps this instance so RemoveFooterElement(FooterElement) can later find it in the
            // list.
            _footerElements.Add(element);

            if (_topLayer && ShowFooterElement == FooterElementType.OnlyTopLayer)
            {
                _footer.AddFooterElement(element.Action, element.LocaKey, element.DefaultText);

            }
            else if (!_isBlocked && ShowFooterElement == FooterElementType.Always)
            {
                _footer.AddFooterElement(element.Action, element.LocaKey, element.DefaultText);
            }
        }

        public void RemoveFooterElement(FooterElement element)
        {
            _footerElements.Remove(element);

            if (_topLayer && ShowFooterElement == FooterElementType.OnlyTopLayer)
            {
                _footer.RemoveFooterElement(element.Action, element.LocaKey);
            }
            else if (!_isBlocked && ShowFooterElement == FooterElementType.Always)
            {
                _footer.RemoveFooterElement(element.Action, element.LocaKey);
            }
        }

        public InputManager.SmoothAxis GetSmoothAxis(InputAxis axis, float smoothTime)
        {
            // Passes this layer to the manager and does not check _isBlocked itself, unlike
            // GetAxis.
            return Manager.GetSmoothAxis(this, axis, smoothTime);
        }
    }
}
