/*
 * Drives the key-binding screen: it builds one group widget per mappings group and one row per
 * action and axis mapping, and walks the user through adding, replacing and removing bindings. An
 * add or replace call records the target mapping and input, then opens a prompt whose callback
 * keeps polling the input handler until a button or axis is caught. The caught input is checked
 * against locked inputs and existing bindings; a conflict opens a Cancel/Replace prompt, otherwise
 * the input is assigned at once. Assignment strips the conflicting bindings, writes the new input
 * and redraws every widget and the footer.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Audio;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using BlackMirror.Assets.Code.Scripts.Input;
    using BlackMirror.Assets.Code.Scripts.Input.Provider;
	using BlackMirror.Assets.Code.Scripts.Input.Raw;
    using BlackMirror.Assets.Code.Scripts.Messages;
	using BlackMirror.Assets.Code.Scripts.UI.Widgets;
	using Application;
	using GameCoreLib;


	public class MappingsScreenViewModel :
		InputLayerViewModel
	{
		public Button AbortButton;
		public Button DefaultsButton;

		public RectTransform MappingsGroupParent;
		public MappingsGroupWidget MappingsGroupPrefab;

		public ActionMappingWidget ActionMappingPrefab;
		public AxisMappingWidget AxisMappingPrefab;

		/// <summary>
		/// One group widget per mappings group, filled lazily in OnShowFinished and walked by
		/// UpdateWidgets to refresh every row.
		/// </summary>
		private readonly Dictionary<MappingsGroup, MappingsGroupWidget> _mappingsGroupWidgets = new Dictionary<MappingsGroup, MappingsGroupWidget>();

		private IMenuStateMachine _menuStateMachine;

		/// <summary>
		/// Target of the pending action edit; the paired input is the binding being replaced, or
		/// null when a new binding is being added.
		/// </summary>
		private ActionMapping _actionMappingToChange;
		private AbstractInput _actionInputToChange;

		private AxisMapping _axisMappingToChange;
		private AbstractInput _axisInputToChange;

		/// <summary>
		/// Passed to the input handler when catching an axis, so the captured axis is read with the
		/// chosen direction.
		/// </summary>
		private bool _changeInverted;

		/// <summary>
		/// Set when a prompt opens so the first catch callback is skipped and the press that opened
		/// the prompt is not taken as the new binding.
		/// </summary>
		private bool _waitFrame;

		/// <summary>
		/// Non-null while a captured input waits for assignment or conflict confirmation; every
		/// assign and cancel path clears it.
		/// </summary>
		private AbstractInput _caughtInput;

		/// <summary>
		/// Filled by the last conflict check and read later by RemoveConflictedMappings, so the
		/// check must run before assignment.
		/// </summary>
		private List<ActionMappingConflict> conflictActions = new List<ActionMappingConflict>();
		private List<AxisMappingConflict> conflictAxes = new List<AxisMappingConflict>();

		/// <summary>
		/// Notifications are kept in fields so later steps can remove the exact instance that was
		/// shown.
		/// </summary>
		private Notification _addActionMappingNotification;
		private Notification _replaceActionMappingNotification;
		private Notification _addAxisMappingNotification;
		private Notification _replaceAxisMappingNotification;

		private Notification _actionConflictNotification;
		private Notification _axisConflictNotification;

		private Notification _cannotBeAssignedNotification;
		private Notification _cannotReplaceNotification;


        /// <summary>
        /// Reports the device type of the input handler that is also used to catch new bindings.
        /// </summary>
        public InputType CurrentInputType
        {
            get
            {
                return _input.InputType;
            }
		}



		#region setup / init

		public override void Initialize(IUserInterfaceManager interfaceManager)
		{
			// The state machine is resolved before the base initialization runs and is later used
			// by SaveMappings to leave the screen.
			_menuStateMachine = ServiceLocator.Instance.GetService<IMenuStateMachine>();

			base.Initialize (interfaceManager);
		}

		#endregion

		#region change buttons

		/// <summary>
		/// Starts adding a binding to an action; the prompt has no response choices and hands
		/// CatchButtonInput as its callback, which does the capturing.
		/// </summary>
		public void AddActionMappingButton(ActionMapping mapping)
		{
			_actionMappingToChange = mapping;
			_actionInputToChange = null;  // null means new action

			_addActionMappingNotification = new Notification (
				50,
				new List<NotificationResult> (),
				string.Empty,
				string.Empty,
				"Press button to add keybinding for " + mapping.Action.ToString (),
				CatchButtonInput
			);

			_waitFrame = true;

			var notificationManager = ServiceLocator.GetService<INotificationManager> ();
			notificationManager.AddNotification (_addActionMappingNotification);
		}

		public void ReplaceActionMappingButton(ActionMapping mapping, AbstractInput input)
		{
			// Locked inputs only get an Ok notice; the pending-edit fields stay untouched, so no
			// capture starts.
			if (!input.AssignableByUser)
			{
				_cannotReplaceNotification = new Notification(
					50,
					new List<NotificationResult>
					{
						new NotificationResult(InputAction.UISubmit, "notification_ok", "Ok", CancelChangeKeybinding)
					},
					string.Empty,
					string.Empty,
					"This keybinding cannot be changed. It is locked.",
					null
				);

				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				notificationManager.AddNotification(_cannotReplaceNotification);

				return;
			}

			// A non-null input here makes AssignCaughtActionMapping overwrite that entry in place
			// instead of appending.
			_actionMappingToChange = mapping;
			_actionInputToChange = input;

			_replaceActionMappingNotification = new Notification (
				50,
				new List<NotificationResult> (),
				string.Empty,
				string.Empty,
				"Press button to replace keybinding " + input.ShortName + " for action " + mapping.Action.ToString (),
				CatchButtonInput
			);

			_waitFrame = true;

			var notificationManagerr = ServiceLocator.GetService<INotificationManager> ();
			notificationManagerr.AddNotification (_replaceActionMappingNotification);
		}


		/// <summary>
		/// Same flow as adding an action binding, but the prompt's callback is CatchAxisInput, so
		/// either a button or an axis can be caught.
		/// </summary>
		public void AddAxisMappingAxis(AxisMapping mapping, bool inverted)
		{
			_axisMappingToChange = mapping;
			_axisInputToChange = null;   // null means new axis
			_changeInverted = inverted;

			_addAxisMappingNotification = new Notification (
				50,
				new List<NotificationResult> (),
				string.Empty,
				string.Empty,
				"Press button or axis to add keybinding for " + mapping.Axis.ToString (),
				CatchAxisInput
			);

			_waitFrame = true;

			var notificationManager = ServiceLocator.GetService<INotificationManager> ();
			notificationManager.AddNotification (_addAxisMappingNotification);
		}


		/// <summary>
		/// Replaces one axis binding; unlike the action path, the new input may be merged with the
		/// old one by CombineOrReplaceAxes rather than simply overwriting it.
		/// </summary>
		public void ReplaceAxisMappingAxis(AxisMapping mapping, AbstractInput axis, bool inverted)
		{
			if (!axis.AssignableByUser)
			{
				_cannotReplaceNotification = new Notification(
					50,
					new List<NotificationResult>
					{
						new NotificationResult(InputAction.UISubmit, "notification_ok", "Ok", CancelChangeKeybinding)
					},
					string.Empty,
					string.Empty,
					"This keybinding cannot be changed. It is locked.",
					null
					);

				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				notificationManager.AddNotification(_cannotReplaceNotification);

				return;
			}

			_axisMappingToChange = mapping;
			_axisInputToChange = axis;
			_changeInverted = inverted;

			_replaceAxisMappingNotification = new Notification (
				50,
				new List<NotificationResult> (),
				string.Empty,
				string.Empty,
				"Press button or axis to replace keybinding " + axis.ShortName + " for axis " + mapping.Axis.ToString (),
				CatchAxisInput
			);

			_waitFrame = true;

			var notificationManagerr = ServiceLocator.GetService<INotificationManager> ();
			notificationManagerr.AddNotification (_replaceAxisMappingNotification);
		}

		#endregion

		#region conflict handling

		/// <summary>
		/// Joins the conflicting action and axis names with ", " and trims the trailing separator;
		/// one action conflict Jump and one axis conflict MoveX give "Jump, MoveX", and no
		/// conflicts give an empty string.
		/// </summary>
		private string GetConflictString(List<ActionMappingConflict> actionConflicts, List<AxisMappingConflict> axisConflicts)
		{
			string conflicts = string.Empty;

			foreach (var conflict in actionConflicts)
			{
				conflicts += conflict.Mapping.Action.ToString() + ", ";
			}

			foreach (var conflict in axisConflicts)
			{
				conflicts += conflict.Mapping.Axis.ToString() + ", ";
			}

			if (conflicts.EndsWith(", "))
			{
				conflicts = conflicts.Substring(0, conflicts.Length - 2);
			}

			return conflicts;
		}


		/// <summary>
		/// Returns true when the caught input must not be assigned yet, either because it is locked
		/// or because other bindings already use it; false lets the caller assign immediately.
		/// </summary>
		private bool CheckButtonConflict(AbstractInput input)
		{
			if (!input.AssignableByUser)
			{
				_cannotBeAssignedNotification = new Notification(
					50,
					new List<NotificationResult>
				    {
				        new NotificationResult(InputAction.UISubmit, "notification_ok", "Ok", CancelChangeKeybinding)
				    },
					string.Empty,
					string.Empty,
					"Button " + input.ShortName + " cannot be assigned. It is used for default UI.",
					null
				);


				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				notificationManager.AddNotification(_cannotBeAssignedNotification);

				return true;
			}


			// Both lists are stored in fields, not locals, so a later Replace choice can remove
			// exactly these bindings.
			conflictActions = _input.InputMapper.FindConflictActionBindings(input);
			conflictAxes = _input.InputMapper.FindConflictAxisBindings(input);

			if (conflictActions.Count != 0 || conflictAxes.Count != 0)
			{
				// Both choices route to ResolveButtonConflict, which tells them apart by the
				// action that ended.
				_actionConflictNotification = new Notification(
					50,
					new List<NotificationResult>
					{
						new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", ResolveButtonConflict),
						new NotificationResult(InputAction.UISubmit, "notification_mapping_replacebinding", "Replace", ResolveButtonConflict)
					},
					string.Empty,
					string.Empty,
					"Button assignment conflicts: " + GetConflictString(conflictActions, conflictAxes),
					null
				);

				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				notificationManager.AddNotification(_actionConflictNotification);

				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Axis counterpart of CheckButtonConflict; it refreshes the shared conflict lists and
		/// opens a Cancel/Replace prompt when they are not empty.
		/// </summary>
		private bool CheckAxisConflict(AbstractInput input)
		{
			conflictActions = _input.InputMapper.FindConflictActionBindings(input);
			conflictAxes = _input.InputMapper.FindConflictAxisBindings(input);

			if (conflictActions.Count != 0 || conflictAxes.Count != 0)
			{
				_axisConflictNotification = new Notification(
					50,
					new List<NotificationResult>
					{
						new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", ResolveAxisConflict),
						new NotificationResult(InputAction.UISubmit, "notification_mapping_replacebinding", "Replace", ResolveAxisConflict)
					},
				    string.Empty,
					string.Empty,
					"Axis assignment conflicts: " + GetConflictString(conflictActions, conflictAxes),
					null
				);

				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				notificationManager.AddNotification(_axisConflictNotification);

				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion

		#region catch input

		/// <summary>
		/// Catch callback for button prompts. It first skips one call after the prompt opens, then
		/// asks the input handler for a button; once one is caught, both add and replace prompts
		/// are removed and the conflict check decides whether to assign now or ask first.
		/// </summary>
		private void CatchButtonInput()
		{
			// Don't do anything until the user confirms the input.
			if (_caughtInput != null)
			{
				return;
			}

			if (_waitFrame)
			{
				_waitFrame = false;

				return;
			}

			_caughtInput = _input.CatchButtonInput(false);
			if (_caughtInput != null)
			{
				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				// Both prompts are removed because only one of them was opened, and the unused
				// field may hold an older instance or null.
				notificationManager.RemoveNotification(_addActionMappingNotification);
				notificationManager.RemoveNotification(_replaceActionMappingNotification);

				if (!CheckButtonConflict(_caughtInput))
				{
					AssignCaughtActionMapping ();
				}
			}
		}


		/// <summary>
		/// Catch callback for axis prompts, mirroring CatchButtonInput with the stored inversion
		/// flag passed to the handler.
		/// </summary>
		private void CatchAxisInput()
		{
			// wait for another frame to register button presses
			if (_waitFrame)
			{
				_waitFrame = false;
				return;
			}

			_caughtInput = _input.CatchAxisInput(_changeInverted);

			// if one is caught, give the user a choice to confirm it or keep existing value
			if (_caughtInput != null)
			{
				var notificationManager = ServiceLocator.GetService<INotificationManager>();
				notificationManager.RemoveNotification(_addAxisMappingNotification);
				notificationManager.RemoveNotification(_replaceAxisMappingNotification);

				if (!CheckAxisConflict(_caughtInput))
				{
					AssignCaughtAxisMapping ();
				}
			}
		}


		/// <summary>
		/// Ok handler for the locked-input notices; it reacts only when UISubmit ends, drops the
		/// caught input and otherwise passes the incoming handled flag through unchanged.
		/// </summary>
		private bool CancelChangeKeybinding(InputAction action, InputState state, bool handled)
		{
			if (state == InputState.Ended)
			{
				switch (action)
				{
					case InputAction.UISubmit:
						PlayUISound(UISoundType.ClickDefault);

						var notificationManager = ServiceLocator.GetService<INotificationManager>();
						notificationManager.RemoveNotification(_cannotBeAssignedNotification);
						notificationManager.RemoveNotification(_cannotReplaceNotification);

						_caughtInput = null;

						handled = true;
						break;
				}
			}

			return handled;
		}

		#endregion

		#region button & axis conflic resolving

		/// <summary>
		/// Reacts only to ended events: Cancel discards the caught input, Replace assigns it, which
		/// also strips the conflicting bindings.
		/// </summary>
		private bool ResolveButtonConflict(InputAction action, InputState state, bool handled)
		{
			if (state == InputState.Ended)
			{
				switch (action)
				{

					case InputAction.UICancel:
						PlayUISound(UISoundType.ClickAbort);
						CancelCaughtInput();
						handled = true;
						break;
					case InputAction.UISubmit:
						PlayUISound(UISoundType.ClickConfirm);
						AssignCaughtActionMapping();
						handled = true;
						break;
				}
			}

			return handled;
		}


		private bool ResolveAxisConflict(InputAction action, InputState state, bool handled)
		{
			if (state == InputState.Ended)
			{
				switch (action)
				{
					case InputAction.UICancel:
						PlayUISound(UISoundType.ClickAbort);
						CancelCaughtInput();
						handled = true;
						break;
					case InputAction.UISubmit:
						PlayUISound(UISoundType.ClickConfirm);
						AssignCaughtAxisMapping();
						handled = true;
						break;
				}
			}

			return handled;
		}


		/// <summary>
		/// Removes whichever conflict prompt is open; clearing the caught input lets
		/// CatchButtonInput capture again.
		/// </summary>
		private void CancelCaughtInput()
		{
			var notificationManager = ServiceLocator.GetService<INotificationManager>();
			notificationManager.RemoveNotification(_actionConflictNotification);
			notificationManager.RemoveNotification(_axisConflictNotification);

			_caughtInput = null;
		}

		#endregion

		#region assignment

		/// <summary>
		/// Removes each conflicting input from the mapping that holds it, using the lists from the
		/// most recent conflict check; after a check with no conflicts both lists are empty and
		/// nothing is removed.
		/// </summary>
		private void RemoveConflictedMappings()
		{
			foreach (var conflict in conflictActions)
			{
				conflict.Mapping.AssignedButtons.Remove(conflict.Input);
			}

			foreach (var conflict in conflictAxes)
			{
				conflict.Mapping.AssignedAxes.Remove(conflict.Input);
			}
		}


		/// <summary>
		/// Commits the caught button: conflicts are cleared first so the input cannot stay bound
		/// elsewhere, then it either replaces the recorded input at its position or is appended as
		/// a new binding.
		/// </summary>
		private void AssignCaughtActionMapping()
		{
			// Remove the rest of conflicting mappings
			RemoveConflictedMappings ();

			if (_actionInputToChange != null)
			{
				// The replaced input is expected to still be in the list, so the new binding takes
				// over its slot and the display order is kept.
				int index = _actionMappingToChange.AssignedButtons.IndexOf(_actionInputToChange);
				_actionMappingToChange.AssignedButtons[index] = _caughtInput;
			}
			else
			{
				_actionMappingToChange.AssignedButtons.Add(_caughtInput);
			}

			var notificationManager = ServiceLocator.GetService<INotificationManager>();
			notificationManager.RemoveNotification(_actionConflictNotification);

			UpdateWidgets();

			_caughtInput = null;
		}


		/// <summary>
		/// Axis counterpart of AssignCaughtActionMapping; a replacement goes through
		/// CombineOrReplaceAxes so a one-sided input can pair with the old opposite side.
		/// </summary>
		private void AssignCaughtAxisMapping()
		{
			// Remove the rest of conflicting mappings
			RemoveConflictedMappings ();

			if (_axisInputToChange != null)
			{
				int index = _axisMappingToChange.AssignedAxes.IndexOf(_axisInputToChange);
				_axisMappingToChange.AssignedAxes[index] = CombineOrReplaceAxes(_axisMappingToChange.AssignedAxes[index], _caughtInput);
			}
			else
			{
				_axisMappingToChange.AssignedAxes.Add(_caughtInput);
			}

			var notificationManager = ServiceLocator.GetService<INotificationManager>();
			notificationManager.RemoveNotification(_axisConflictNotification);

			UpdateWidgets();

			_caughtInput = null;
		}

		/// <summary>
		/// Merges a new half input with the opposite half of the old binding, with the negative
		/// side always as the first part. Old ButtonNegative plus new ButtonPositive gives
		/// Combined(old, new); old Combined(neg, pos) plus new ButtonPositive keeps neg and swaps
		/// in the new positive side. Same-side or full-axis old values, and full-axis or combined
		/// new values, are simply replaced; any other type throws NotImplementedException.
		/// </summary>
		private AbstractInput CombineOrReplaceAxes(AbstractInput oldAxis, AbstractInput newAxis)
		{
			switch (newAxis.Type)
			{
				case AbstractInputType.ButtonPositive:
				case AbstractInputType.HalfAxisPositive:
					{
						switch(oldAxis.Type)
						{
							case AbstractInputType.ButtonPositive:
							case AbstractInputType.HalfAxisPositive:
							case AbstractInputType.FullAxis:
							case AbstractInputType.FullAxisInverted:
								return newAxis;
							case AbstractInputType.ButtonNegative:
							case AbstractInputType.HalfAxisNegative:
								return new CombinedAxisInput(oldAxis, newAxis);
							case AbstractInputType.CombinedInput:
								var combOld = (CombinedAxisInput)oldAxis;
								return new CombinedAxisInput(combOld.Axis1, newAxis);
							default:
								throw new NotImplementedException(oldAxis.Type.ToString());
						}
					}
				case AbstractInputType.ButtonNegative:
				case AbstractInputType.HalfAxisNegative:
					{
						switch(oldAxis.Type)
						{
							case AbstractInputType.ButtonNegative:
							case AbstractInputType.HalfAxisNegative:
							case AbstractInputType.FullAxis:
							case AbstractInputType.FullAxisInverted:
								return newAxis;
							case AbstractInputType.ButtonPositive:
							case AbstractInputType.HalfAxisPositive:
								return new CombinedAxisInput(newAxis, oldAxis);
							case AbstractInputType.CombinedInput:
								var combOld = (CombinedAxisInput)oldAxis;
								return new CombinedAxisInput(newAxis, combOld.Axis2);
							default:
								throw new NotImplementedException(oldAxis.Type.ToString());
						}
					}
				case AbstractInputType.FullAxis:
				case AbstractInputType.FullAxisInverted:
				case AbstractInputType.CombinedInput:
					return newAxis;
				default:
					throw new NotImplementedException(newAxis.Type.ToString());
			}
		}
		#endregion

		#region selectables

		/// <summary>
		/// Focuses the first keybinding button found under the screen, if any row exists.
		/// </summary>
		protected override void SelectDefaultElement()
		{
			// select the first keybinding button
			var abstractButton = transform.GetComponentInChildren<KeybindingButtonWidget> ();
			if (abstractButton != null)
				abstractButton.Button.Select();
		}


		/// <summary>
		/// Finds the keybinding button or axis widget that owns the focused object and removes its
		/// input from the mapping of the enclosing row; the widgets are redrawn even when nothing
		/// was selected.
		/// </summary>
		private void RemoveSelectedMapping()
		{
			var selected = EventSystem.current.currentSelectedGameObject;

			if (selected != null)
			{
				var keybinding = selected.GetComponentInParent<KeybindingButtonWidget>();
				if (keybinding != null)
				{
					var mapping = keybinding.GetComponentInParent<ActionMappingWidget>();
					mapping.ActionMapping.AssignedButtons.Remove(keybinding.AssignedButton);
				}
				else
				{
					var keybindingAxis = selected.GetComponentInParent<KeybindingAxisWidget>();
					if (keybindingAxis != null)
					{
						var mapping = keybindingAxis.GetComponentInParent<AxisMappingWidget>();
						mapping.AxisMapping.AssignedAxes.Remove(keybindingAxis.AssignedAxis);
					}
				}
			}

			UpdateWidgets();
		}

		#endregion

		#region UI events

		/// <summary>
		/// The base handler runs first; this screen only acts on ended events that nothing else
		/// handled.
		/// </summary>
		protected override bool OnAction(InputAction action, InputState state, bool handled)
		{
			handled = handled || base.OnAction(action, state, handled);

			if (state == InputState.Ended && !handled)
			{
				switch (action)
				{
					case InputAction.UICancel:
						PlayUISound(UISoundType.ClickDefault);
						// Cancel leaves the screen through SaveMappings rather than discarding,
						// matching the "Save & Back" footer label.
						SaveMappings();
						handled = true;
						break;
					case InputAction.UIReset:
						PlayUISound(UISoundType.ClickDefault);
						DefaultMappings();
						handled = true;
						break;
					case InputAction.RemoveMapping:
						PlayUISound(UISoundType.ClickDefault);
						RemoveSelectedMapping();
						handled = true;
						break;
				}
			}

			return handled;
		}

		#endregion

		/// <summary>
		/// Creates the group widgets and mapping rows the first time each is needed; the
		/// ContainsKey checks stop repeated shows from creating duplicates.
		/// </summary>
		public override void OnShowFinished()
		{
			foreach (MappingsGroup group in Enum.GetValues(typeof(MappingsGroup)))
			{
				// Unassigned and Debug groups get no widget, and the later loops skip mappings in
				// those groups, so every dictionary lookup there finds a widget.
				if (group == MappingsGroup.Unassigned || group == MappingsGroup.Debug)
				{
					continue;
				}

				if (!_mappingsGroupWidgets.ContainsKey(group))
				{
					var groupWidget = UserInterfaceManager.InstantiateUIElement<MappingsGroupWidget>(MappingsGroupPrefab, MappingsGroupParent);
					groupWidget.MappingsGroup = group;
					_mappingsGroupWidgets.Add(group, groupWidget);
				}
			}

			foreach (InputAction action in Enum.GetValues(typeof(InputAction)))
			{
				var mapping = InputLayer.Manager.InputMapper.GetActionMapping(action);
				var mappingGroup = mapping.MappingsGroup;
				if (mappingGroup == MappingsGroup.Unassigned || mappingGroup == MappingsGroup.Debug)
				{
					continue;
				}


				if (!_mappingsGroupWidgets[mappingGroup].ActionMappings.ContainsKey(action))
				{
					var mappingWidget = UserInterfaceManager.InstantiateUIElement<ActionMappingWidget>(ActionMappingPrefab, _mappingsGroupWidgets[mappingGroup].ContentParent);
					mappingWidget.MappingsScreen = this;
					mappingWidget.ActionMapping = mapping;

					_mappingsGroupWidgets[mappingGroup].ActionMappings.Add(action, mappingWidget);
				}
			}

			foreach (InputAxis axis in Enum.GetValues(typeof(InputAxis)))
			{
				var mapping = InputLayer.Manager.InputMapper.GetAxisMapping(axis);
				var mappingGroup = mapping.MappingsGroup;
				if (mappingGroup == MappingsGroup.Unassigned || mappingGroup == MappingsGroup.Debug)
				{
					continue;
				}

				if (!_mappingsGroupWidgets[mappingGroup].AxisMappings.ContainsKey(axis))
				{
					var mappingWidget = UserInterfaceManager.InstantiateUIElement<AxisMappingWidget>(AxisMappingPrefab, _mappingsGroupWidgets[mappingGroup].ContentParent);
					mappingWidget.MappingsScreen = this;
					mappingWidget.AxisMapping = mapping;

					_mappingsGroupWidgets[mappingGroup].AxisMappings.Add(axis, mappingWidget);
				}
			}

			base.OnShowFinished();
		}

		/// <summary>
		/// Redraws all rows after the base handling so the shown bindings follow the new input
		/// type.
		/// </summary>
		public override void OnInputTypeChanged (InputTypeChangedMessage message)
		{
            base.OnInputTypeChanged(message);

			UpdateWidgets ();
		}


		/// <summary>
		/// Asks every action and axis row to redraw from its mapping, then refreshes the input
		/// footer.
		/// </summary>
		private void UpdateWidgets()
		{
			foreach (var group in _mappingsGroupWidgets.Values)
			{
				foreach (var mapping in group.ActionMappings.Values)
				{
					mapping.UpdateWidgets();
				}

				foreach (var axis in group.AxisMappings.Values)
				{
					axis.UpdateWidgets();
				}
			}

			var footer = ServiceLocator.GetService<IInputFooter>();
			footer.UpdateFooter();
		}


		public override void OnHideStarted()
		{
			base.OnHideStarted ();
		}

		#region buttons

		/// <summary>
		/// Leaves the screen through the menu state machine's "Back" transition.
		/// </summary>
		public void SaveMappings()
		{
			Debug.LogWarning ("SaveMappings not implemented");

			_menuStateMachine.StartTransition("Back");
		}

		/// <summary>
		/// Resets all bindings in the input manager, then redraws so the rows show the defaults.
		/// </summary>
		public void DefaultMappings()
		{
			InputLayer.Manager.SetDefaultKeyBindings ();

			UpdateWidgets ();
		}

		#endregion

		#region registration

        /// <summary>
        /// Adds the four direction actions to the base navigation so focus can move between rows
        /// and buttons.
        /// </summary>
        protected override void RegisterDefaultNavigation()
        {
            base.RegisterDefaultNavigation();

            InputLayer.RegisterAction(InputAction.UIDown, OnNavigate);
            InputLayer.RegisterAction(InputAction.UILeft, OnNavigate);
            InputLayer.RegisterAction(InputAction.UIRight, OnNavigate);
            InputLayer.RegisterAction(InputAction.UIUp, OnNavigate);
        }

		protected override void RegisterActions()
		{
			base.RegisterActions();

			// Cancel and reset are also tied to the on-screen Abort and Defaults buttons; removal
			// has no button.
			InputLayer.RegisterAction(InputAction.UICancel, OnAction, AbortButton);
			InputLayer.RegisterAction(InputAction.UIReset, OnAction, DefaultsButton);
			InputLayer.RegisterAction(InputAction.RemoveMapping, OnAction);

            InputLayer.AddFooterElement(InputAction.UICancel, "ui_mappings_saveandback", "Save & Back");
            InputLayer.AddFooterElement(InputAction.UIReset, "ui_mappings_defaults", "Defaults");
            InputLayer.AddFooterElement(InputAction.RemoveMapping, "ui_mappings_remove", "Remove");
            // UISubmit is not registered here, only labelled in the footer as "Change".
            InputLayer.AddFooterElement(InputAction.UISubmit, "ui_mappings_change", "Change");
		}

		#endregion
	}
}
