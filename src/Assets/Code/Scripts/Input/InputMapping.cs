/*
 * Binds game actions and axes to raw inputs and answers per-frame queries about them. InputMapper
 * keeps one ActionMapping per InputAction and one AxisMapping per InputAxis, keyed by the enum's
 * int value. Callers create a mapping, then add raw inputs to it, then poll it through
 * IsActionActivated, IsActionActive, IsActionDeactivated or GetAxis. Each successful query records
 * the device type of the input that answered, first on the mapping and then on the mapper's
 * LastUsedInputType. LateUpdate clears per-frame handled flags and forwards LateUpdate to internal
 * axis-action mappings and combined axis inputs, while the conflict searches list every assigned
 * input that clashes with a candidate binding.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
	/// <summary>
	/// Pairs an action mapping with the specific assigned input that clashes with a candidate
	/// binding; FindConflictActionBindings produces these.
	/// </summary>
	public struct ActionMappingConflict
	{
		public ActionMapping Mapping;
		public AbstractInput Input;

		public ActionMappingConflict(ActionMapping mapping, AbstractInput input)
		{
			Mapping = mapping;
			Input = input;
		}
	}

	/// <summary>
	/// Axis counterpart of ActionMappingConflict, produced by FindConflictAxisBindings.
	/// </summary>
	public struct AxisMappingConflict
	{
		public AxisMapping Mapping;
		public AbstractInput Input;

		public AxisMappingConflict(AxisMapping mapping, AbstractInput input)
		{
			Mapping = mapping;
			Input = input;
		}
	}

	/// <summary>
	/// Holds every raw button and axis-driven trigger bound to one action; the action counts as
	/// activated, active or deactivated as soon as any one of them is.
	/// </summary>
	public class ActionMapping
	{
		public InputType LastUsedInputType;
		/// <summary>
		/// Both flags are reset to false by LateUpdate; nothing in this class sets them.
		/// </summary>
		public bool HandledActivation = false;
		public bool HandledDeactivation = false;

		public ActionMapping(InputAction action, MappingsGroup group = MappingsGroup.Default,
			int keybindingSlotsClassic = 2)
		{
			Action = action;
			MappingsGroup = group;
			KeybindingSlotsClassic = keybindingSlotsClassic;
		}

		public InputAction Action { get; private set; }
		public MappingsGroup MappingsGroup { get; private set; }
		public int KeybindingSlotsClassic { get; private set; }

		/// <summary>
		/// Checked before InternalMappings in every query, so a button decides LastUsedInputType
		/// when a button and an internal mapping fire in the same frame.
		/// </summary>
		public List<AbstractInput> AssignedButtons = new List<AbstractInput>();
		public List<InternalAxisActionMapping> InternalMappings = new List<InternalAxisActionMapping>();

		public bool Activated
		{
			get
			{
				// Reading this property has a side effect: it stops at the first matching input
				// and records that input's device type, so later inputs in the list are never
				// examined.
				foreach (var input in AssignedButtons)
				{
					if (input.Activated)
					{
						LastUsedInputType = input.Provider.InputType;
						return true;
					}
				}

				foreach (var mapping in InternalMappings)
				{
					if (mapping.Activated)
					{
						LastUsedInputType = mapping.LastUsedInputType;
						return true;
					}
				}

				return false;
			}
		}

		public bool Active
		{
			get
			{
				foreach (var input in AssignedButtons)
				{
					if (input.Active)
					{
						LastUsedInputType = input.Provider.InputType;
						return true;
					}
				}

				foreach (var mapping in InternalMappings)
				{
					if (mapping.Active)
					{
						LastUsedInputType = mapping.LastUsedInputType;
						return true;
					}
				}

				return false;
			}
		}

		public bool Deactivated
		{
			get
			{
				foreach (var input in AssignedButtons)
				{
					if (input.Deactivated)
					{
						LastUsedInputType = input.Provider.InputType;
						return true;
					}
				}

				foreach (var mapping in InternalMappings)
				{
					if (mapping.Deactivated)
					{
						LastUsedInputType = mapping.LastUsedInputType;
						return true;
					}
				}

				return false;
			}
		}

		public void LateUpdate()
		{
			HandledActivation = false;
			HandledDeactivation = false;

			foreach (var mapping in InternalMappings)
			{
				mapping.LateUpdate();
			}
		}
	}

	/// <summary>
	/// Sums every assigned axis into one value; the result is not clamped, so two inputs both at 1
	/// give 2.
	/// </summary>
	public class AxisMapping
	{
		public InputType LastUsedInputType;

		public AxisMapping(InputAxis axis, MappingsGroup group = MappingsGroup.Default, int keybindingSlotsClassic = 1)
		{
			Axis = axis;
			MappingsGroup = group;
			KeybindingSlotsClassic = keybindingSlotsClassic;
		}

		public InputAxis Axis { get; private set; }
		public MappingsGroup MappingsGroup { get; private set; }
		public int KeybindingSlotsClassic { get; private set; }

		public List<AbstractInput> AssignedAxes = new List<AbstractInput>();

		public float Value
		{
			get
			{
				float value = 0;

				foreach (var input in AssignedAxes)
				{
					// Zero inputs are still added but leave LastUsedInputType alone; with a
					// keyboard input at -1 followed by a stick at 0.5, the value is -0.5 and the
					// type comes from the stick, the last nonzero input in list order.
					if (input.Value != 0)
					{
						LastUsedInputType = input.Provider.InputType;
					}

					value += input.Value;
				}

				return value;
			}
		}
	}

	public class InputMapper
	{
		public InputType LastUsedInputType;

		Dictionary<int, ActionMapping> _actionMappings = new Dictionary<int, ActionMapping>();
		Dictionary<int, AxisMapping> _axisMappings = new Dictionary<int, AxisMapping>();
		public HashSet<IInputLayer> BlockedInputLayers = new HashSet<IInputLayer>();

		public InputMapper()
		{
			// Before any input is polled, LastUsedInputType reports Controller on console
			// platforms and in kiosk mode, and Classic otherwise.
			if (UnityEngine.Application.isConsolePlatform || GameRoot.IsKioskMode())
			{
				LastUsedInputType = InputType.Controller;
			}
			else
			{
				LastUsedInputType = InputType.Classic;
			}
		}

		/// <summary>
		/// Removes bound inputs but keeps the mapping objects with their groups and slot counts, so
		/// later Add calls still find their keys.
		/// </summary>
		public void ClearMappings()
		{
			foreach (var mapping in _actionMappings.Values)
			{
				mapping.InternalMappings.Clear();
				mapping.AssignedButtons.Clear();
			}

			foreach (var mapping in _axisMappings.Values)
			{
				mapping.AssignedAxes.Clear();
			}
		}

		public ActionMapping GetActionMapping(InputAction action)
		{
			ActionMapping actionMapping;

			// A missing mapping is created with the Default group and two slots; since
			// CreateActionMapping skips existing keys, a later call to it for the same action
			// cannot change these.
			if (!_actionMappings.TryGetValue((int) action, out actionMapping))
			{
				actionMapping = new ActionMapping(action);
				_actionMappings.Add((int) action, actionMapping);
			}

			return actionMapping;
		}

		public AxisMapping GetAxisMapping(InputAxis axis)
		{
			AxisMapping axisMapping;

			if (!_axisMappings.TryGetValue((int) axis, out axisMapping))
			{
				axisMapping = new AxisMapping(axis);
				_axisMappings.Add((int) axis, axisMapping);
			}

			return axisMapping;
		}

		public void CreateActionMapping(InputAction action, MappingsGroup group, int keybindingSlotsClassic = 2)
		{
			if (!_actionMappings.ContainsKey((int) action))
			{
				_actionMappings.Add((int) action, new ActionMapping(action, group, keybindingSlotsClassic));
			}
		}

		/// <summary>
		/// The action must already exist through CreateActionMapping or GetActionMapping, otherwise
		/// the dictionary indexer throws KeyNotFoundException; AssignableByUser is written on the
		/// input object itself.
		/// </summary>
		public void AddActionMapping(InputAction action, AbstractInput button, bool changeableByUser)
		{
			button.AssignableByUser = changeableByUser;
			_actionMappings[(int) action].AssignedButtons.Add(button);
		}

		public void CreateAxisMapping(InputAxis axis, MappingsGroup group, int keybindingSlotsClassic = 1)
		{
			if (!_axisMappings.ContainsKey((int) axis))
			{
				_axisMappings.Add((int) axis, new AxisMapping(axis, group, keybindingSlotsClassic));
			}
		}

		public void AddAxisMapping(InputAxis axis, AbstractInput axisInput, bool changeableByUser)
		{
			axisInput.AssignableByUser = changeableByUser;
			_axisMappings[(int) axis].AssignedAxes.Add(axisInput);
		}

		/// <summary>
		/// Same existence precondition on the action as AddActionMapping; the new internal mapping
		/// receives this mapper, the axis, the side and the dead zone.
		/// </summary>
		public void AddInternalActionMapping(InputAction action, InputAxis axis, AxisSide side, float deadZone)
		{
			_actionMappings[(int) action].InternalMappings.Add(new InternalAxisActionMapping(this, axis, side, false,
				deadZone));
		}

		/// <summary>
		/// Unknown actions return false instead of throwing; on success the mapping's recorded
		/// device type becomes the mapper's LastUsedInputType.
		/// </summary>
		public bool IsActionActivated(InputAction action)
		{
			if (_actionMappings.ContainsKey((int) action) && _actionMappings[(int) action].Activated)
			{
				LastUsedInputType = _actionMappings[(int) action].LastUsedInputType;
				return true;
			}

			return false;
		}

		public bool IsActionActive(InputAction action)
		{
			if (_actionMappings.ContainsKey((int) action) && _actionMappings[(int) action].Active)
			{
				LastUsedInputType = _actionMappings[(int) action].LastUsedInputType;
				return true;
			}

			return false;
		}

		public bool IsActionDeactivated(InputAction action)
		{
			if (_actionMappings.ContainsKey((int) action) && _actionMappings[(int) action].Deactivated)
			{
				LastUsedInputType = _actionMappings[(int) action].LastUsedInputType;
				return true;
			}

			return false;
		}

		public float GetAxis(InputAxis axis)
		{
			AxisMapping axisMapping;

			if (_axisMappings.TryGetValue((int) axis, out axisMapping))
			{
				// A zero result leaves LastUsedInputType untouched, so polling an idle axis does
				// not switch the reported device.
				if (axisMapping.Value != 0)
				{
					LastUsedInputType = axisMapping.LastUsedInputType;
					return axisMapping.Value;
				}
			}

			return 0;
		}

		public Sprite GetFirstActionSprite(InputAction action, string variantName = null, AbstractInputProvider provider = null)
		{
			Sprite sprite = null;

			// Returns the first non-null sprite among the assigned buttons, limited to one
			// provider when one is given; null when the action is unknown or no input yields a
			// sprite.
			if (_actionMappings.ContainsKey((int) action))
			{
				foreach (var buttonInput in _actionMappings[(int) action].AssignedButtons)
				{
					if (provider != null && buttonInput.Provider != provider)
					{
						continue;
					}

					sprite = buttonInput.GetSpriteVariant(variantName);

					if (sprite != null)
					{
						break;
					}
				}
			}

			return sprite;
		}

		public Sprite GetFirstAxisSprite(InputAxis axis, AbstractInputProvider provider = null)
		{
			Sprite sprite = null;

			if (_axisMappings.ContainsKey((int) axis))
			{
				foreach (var axisInput in _axisMappings[(int) axis].AssignedAxes)
				{
					if (provider != null && axisInput.Provider != provider)
					{
						continue;
					}

					sprite = axisInput.Sprite;

					if (sprite != null)
					{
						break;
					}
				}
			}

			return sprite;
		}

		public List<ActionMappingConflict> FindConflictActionBindings(AbstractInput input)
		{
			var conflicts = new List<ActionMappingConflict>();

			foreach (var mapping in _actionMappings.Values)
			{
				foreach (var buttonInput in mapping.AssignedButtons)
				{
					// Each clashing input gets its own entry, so one mapping can appear several
					// times, and the list is empty when nothing clashes.
					if (InputConflictChecker.Conflict(input, buttonInput))
					{
						conflicts.Add(new ActionMappingConflict(mapping, buttonInput));
					}
				}
			}

			return conflicts;
		}

		public List<AxisMappingConflict> FindConflictAxisBindings(AbstractInput input)
		{
			var conflicts = new List<AxisMappingConflict>();

			foreach (var mapping in _axisMappings.Values)
			{
				foreach (var axisInput in mapping.AssignedAxes)
				{
					if (InputConflictChecker.Conflict(input, axisInput))
					{
						conflicts.Add(new AxisMappingConflict(mapping, axisInput));
					}
				}
			}

			return conflicts;
		}

		/// <summary>
		/// Only CombinedAxisInput instances among the axis inputs are forwarded LateUpdate here;
		/// other axis inputs get none from this method.
		/// </summary>
		public void LateUpdate()
		{
			foreach (var mapping in _actionMappings.Values)
			{
				mapping.LateUpdate();
			}

			foreach (var mapping in _axisMappings.Values)
			{
				foreach (var axisInput in mapping.AssignedAxes)
				{
					if (axisInput is CombinedAxisInput)
					{
						((CombinedAxisInput) axisInput).LateUpdate();
					}
				}
			}
		}
	}
}
