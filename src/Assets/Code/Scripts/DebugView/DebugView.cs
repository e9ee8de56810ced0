/*
 * A single persistent IMGUI debug panel that hosts every debug mode found by reflection, plus an
 * index mode, sorted by Priority. F11 or joystick button 9 opens and closes it. Each frame, Update
 * measures FPS and the worst frame time, then passes the enabled flag to every mode. OnGUI draws a
 * header with navigation buttons, the current mode's description and its scrollable content.
 * Switching modes always hides the old mode, shows the new one and sets the input layer's
 * pass-through from its BlockInput. OptionsCollection is a grouped menu for keyboard and gamepad:
 * only options in the current group are shown and selectable, and filter entries narrow the
 * options after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Code.Scripts.DebugView.DebugModes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using Rewired;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;

namespace Assets.Code.Scripts.DebugView
{
	public class DebugView : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance to run Awake; any later DebugView component destroys itself
		/// there.
		/// </summary>
		public static DebugView Instance { get; private set; }

		public bool ShowFps = false;

		private const int WIDTH = 500;

		private bool _enabled = false;
		private List<AbstractDebugMode> _modes = new List<AbstractDebugMode>();
		/// <summary>
		/// Index into _modes after sorting; it must always point at a valid entry because OnGUI,
		/// the toggle and mode switching index with it directly.
		/// </summary>
		private int _currentMode = 0;
		private Vector2 _scrollPos = Vector2.zero;
		private Texture2D _bgTexture;
		private GUIStyle _bgStyle;

		/// <summary>
		/// Created in CreateViews and added to _modes like any other mode; the "&lt;&lt;" header
		/// button jumps to it.
		/// </summary>
		private DebugModes.IndexDebugMode _index;

		public IEnumerable<AbstractDebugMode> Modes
		{
			get
			{
				return _modes;
			}
		}

		IUserInterfaceManager _userInterface;
		InputLayer _inputLayer;

		public void Awake()
		{
			// Duplicate guard: only the component is destroyed, not its GameObject.
			if (Instance != null)
			{
				Destroy(this);
				return;
			}
			Debug.Log("Awake Debug View!");

			_lastFrameStart = DateTime.Now;
			_fpsStyle = new GUIStyle();
			_fpsStyle.alignment = TextAnchor.MiddleRight;
			_fpsStyle.normal.textColor = Color.white;

			// Keeps the panel and its state alive across scene loads.
			DontDestroyOnLoad(this);
			Instance = this;

			CreateViews();
			// Must run after CreateViews so the index mode is sorted too; OrderBy is stable, so
			// equal priorities keep discovery order.
			_modes = _modes.OrderBy(m => m.Priority).ToList();

			if (_index != null)
			{
				// Called only after the mode list is final and sorted.
				_index.RebuildOptions();
			}

			_userInterface = ServiceLocator.GetService<IUserInterfaceManager>();
			IInputManager manager = ServiceLocator.Instance.GetService<IInputManager>();
			IInputFooter footer = ServiceLocator.GetService<IInputFooter>();
			// The layer starts out keeping all input; ToggleEnable pushes and pops it, and
			// UpdateInput changes its pass mode per mode.
			_inputLayer = new InputLayer("DebugView", InputLayerGroup.Debug, false, manager, footer, PassInputType.KeepAllInput);
		}

		private void CreateViews()
		{
			_index = new DebugModes.IndexDebugMode(this);

			var debugView = typeof(AbstractDebugMode);
			// Only concrete subclasses of AbstractDebugMode with a public parameterless
			// constructor in this assembly are created. Any mode that needs arguments must be
			// added by hand, as the index mode is.
			foreach (var type in GetType().Assembly.GetTypes())
			{
				if (type.IsSubclassOf(debugView) && !type.IsAbstract && type.GetConstructor(new Type[] { }) != null)
				{
					_modes.Add((AbstractDebugMode)Activator.CreateInstance(type));
				}
			}

			_modes.Add(_index);
		}

		/// <summary>
		/// Frames counted in the current window of about one second, and the unscaled time
		/// accumulated in it.
		/// </summary>
		int _fpsCount = 0;
		float _fpsTime = 0;
		int _lastFps = 0;

		/// <summary>
		/// Longest frame in the current window, in whole milliseconds; _lastMaxMs holds the
		/// previous window's value for display.
		/// </summary>
		int _maxMs = 0;
		int _lastMaxMs = 0;
		DateTime _lastFrameStart;
		
		public void Update()
		{
			_fpsCount++;

			var currentTime = DateTime.Now;
			// Wall-clock time between Update calls, truncated to whole milliseconds. For example,
			// frames of 16, 17 and 40 ms leave _maxMs at 40.
			var diff = (int)(currentTime - _lastFrameStart).TotalMilliseconds;
			if (diff > _maxMs)
			{
				_maxMs = diff;
			}
			_lastFrameStart = currentTime;


			_fpsTime += Time.unscaledDeltaTime;
			// Publishes and resets once a second of unscaled time has built up, so pausing via
			// timeScale does not stall it. Any time beyond 1 s is dropped, so a window can run
			// slightly longer. At 60 fps this shows about 60.
			if (_fpsTime >=1)
			{
				_lastFps = _fpsCount;
				_lastMaxMs = _maxMs;
				_fpsCount = 0;
				_fpsTime = 0;
				_maxMs = 0;
			}

			// Every mode is updated every frame, whether it is current or not and even while the
			// panel is hidden.
			_modes.ForEach(mode=>mode.Update(_enabled));
			if (Input.GetKeyDown(KeyCode.JoystickButton9) || Input.GetKeyDown(KeyCode.F11))
			{
				ToggleEnable();
			}

			// Mode cycling and the FPS toggle only react while the panel is open.
			if (_enabled)
			{
				if (Input.GetKeyDown(KeyCode.JoystickButton4))
				{
					PreviousMode();
				}
				if (Input.GetKeyDown(KeyCode.JoystickButton5))
				{
					NextMode();
				}
				if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.F))
				{
					ShowFps = !ShowFps;
				}
			}
		}

		private GUIStyle _fpsStyle;

		public void OnGUI()
		{
			if (_enabled)
			{
				GUILayout.BeginVertical(GUILayout.Width(WIDTH));
				GUILayout.BeginVertical(GetBackgroundStyle());
				GUILayout.BeginHorizontal(GetBackgroundStyle());

				// "<<" appears only when an index mode exists and jumps straight to it.
				if (_index != null && GUILayout.Button("<<", GUILayout.Width(25)))
				{
					SetMode(_index);
				}
				if (GUILayout.Button("<", GUILayout.Width(20)))
				{
					PreviousMode();
				}
				if (GUILayout.Button(">", GUILayout.Width(20)))
				{
					NextMode();
				}
				GUILayout.Label(_modes[_currentMode].Name);

				GUILayout.EndHorizontal();
				GUILayout.Label(_modes[_currentMode].Description);
				GUILayout.EndVertical();

				// A single scroll position is shared by all modes, so it is not reset when the
				// mode changes.
				_scrollPos = GUILayout.BeginScrollView(_scrollPos);
				_modes[_currentMode].PrintContent();
				GUILayout.EndScrollView();
				GUILayout.EndVertical();
			}

			if (ShowFps)
			{
				// Draws the text in black offset one pixel up-left and one pixel down-right, then
				// in white at the centre position, giving an outline that stays readable on any
				// background.
				GUI.color = Color.black;
				GUI.Label(new Rect(Screen.width - 100 - 4, 4, 100, 20), string.Format("{0} FPS\n{1} mMS", _lastFps, _lastMaxMs), _fpsStyle);
				GUI.Label(new Rect(Screen.width - 100 - 6, 6, 100, 20), string.Format("{0} FPS\n{1} mMS", _lastFps, _lastMaxMs), _fpsStyle);
				GUI.color = Color.white;
				GUI.Label(new Rect(Screen.width - 100 - 5, 5, 100, 20), string.Format("{0} FPS\n{1} mMS", _lastFps, _lastMaxMs), _fpsStyle);
			}
		}

		public void OnDrawGizmos()
		{
			// Gizmos are drawn only for the current mode and only while the panel is open.
			if (_enabled)
			{
				_modes[_currentMode].DrawGizmos();
			}
		}

		private void ToggleEnable()
		{
			_enabled = !_enabled;

			// Mouse input to the game UI stays blocked exactly while the panel is open.
			_userInterface.SetMouseInputBlocked(_enabled);

			if (_enabled)
			{
				// The layer is pushed before the mode is shown, and UpdateInput then applies that
				// mode's BlockInput. Closing pops the layer and hides the mode without changing
				// the index, so reopening returns to the same mode.
				_inputLayer.Push();
				_modes[_currentMode].Show();
				UpdateInput();
				if (Debug.developerConsoleVisible)
				{
					Debug.ClearDeveloperConsole();
					Debug.developerConsoleVisible = false;
				}
			}
			else
			{
				_inputLayer.Pop();
				_modes[_currentMode].Hide();
			}
		}

		private void NextMode()
		{
			_modes[_currentMode].Hide();
			// Wraps forward; with 4 modes, index 3 goes to 0.
			_currentMode = (_currentMode + 1) % _modes.Count;
			_modes[_currentMode].Show();
			UpdateInput();
		}

		private void PreviousMode()
		{
			_modes[_currentMode].Hide();

			// Count is added before subtracting because C# % can return a negative result; with 4
			// modes, (0 + 4 - 1) % 4 = 3.
			_currentMode = (_currentMode + _modes.Count - 1) % _modes.Count;
			_modes[_currentMode].Show();
			UpdateInput();
		}

		/// <summary>
		/// BlockInput true keeps all input in the debug layer; false lets it pass to the layer
		/// below, so the game keeps responding.
		/// </summary>
		private void UpdateInput()
		{
			if(_modes[_currentMode].BlockInput)
			{
				_inputLayer.PassInput = PassInputType.KeepAllInput;
			}else
			{
				_inputLayer.PassInput = PassInputType.PassToNextLayer;
			}
		}

		/// <summary>
		/// Lazily builds a 1x1 half-transparent grey texture and a style that uses it, then reuses
		/// both on every GUI pass.
		/// </summary>
		protected GUIStyle GetBackgroundStyle()
		{
			if (_bgTexture == null)
			{
				_bgTexture = new Texture2D(1, 1);
				_bgTexture.SetPixel(0, 0, new Color(0.5f, 0.5f, 0.5f, 0.5f));
				_bgTexture.Apply();
			}

			if (_bgStyle == null)
			{
				_bgStyle = new GUIStyle();
				_bgStyle.normal.background = _bgTexture;
			}

			return _bgStyle;
		}

		public void SetMode(AbstractDebugMode mode)
		{
			_modes[_currentMode].Hide();
			// mode must be in the list: IndexOf returns -1 otherwise, and the indexing on the next
			// line throws.
			_currentMode = _modes.IndexOf(mode);
			_modes[_currentMode].Show();
			UpdateInput();
		}
	}

	public class OptionsCollection
	{
		/// <summary>
		/// Index into the full _options list, not into the visible subset of the current group.
		/// </summary>
		int _currentIndex;
		/// <summary>
		/// Starts as null, so options added without a group form the first page shown.
		/// </summary>
		private string _currentGroup;

		List<DebugOption> _options;

		public OptionsCollection()
		{
			_currentIndex = 0;
			_options = new List<DebugOption>();
		}

		public string CurrentGroup
		{
			get { return _currentGroup; }
		}

		/// <summary>
		/// Plain DebugOption whose Activate does nothing; navigation still stops on it.
		/// </summary>
		public void AddHeader(string text, string group = null)
		{
			_options.Add(new DebugOption(text, group));
		}

		public void AddOption(string text, Action action, string group = null)
		{
			_options.Add(new SelectableDebugOption(text, action, group));
		}

		/// <summary>
		/// The option is listed in fromGroup. Activating it switches to toGroup, and Update then
		/// moves the selection to that group's first entry.
		/// </summary>
		public void AddGroupOption(string text, string fromGroup, string toGroup)
		{
			_options.Add(new SelectableDebugOption(text, () =>
			{
				_currentGroup = toGroup;
				_currentIndex = 0;
			}, fromGroup));
		}

		internal void AddFilter(string text, string group)
		{
			_options.Add(new FilterDebugOption(text, group));
		}

		public void Update()
		{
			// Navigation ignores filters, so the selection can land on an option a filter
			// currently hides.
			if (UnityEngine.Input.GetKeyDown(KeyCode.DownArrow) || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton2) || 
				ReInput.players.Players.Any(p=>p.GetButtonDown("DPad_down")))
			{
				_currentIndex = NextInGroup();
			}
			if (UnityEngine.Input.GetKeyDown(KeyCode.UpArrow) || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton3) || 
				ReInput.players.Players.Any(p => p.GetButtonDown("DPad_up")))
			{
				_currentIndex = PreviousInGroup();
			}
			if (UnityEngine.Input.GetKeyDown(KeyCode.Return) || UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton0))
			{
				// When activation changes the group, index 0 may belong to a different group, so
				// the selection is moved to the first option of the new group.
				var groupBefore = _currentGroup;
				_options[_currentIndex].Activate();
				if (groupBefore != _currentGroup)
				{
					_currentIndex = FirstInGroup();
				}
			}
		}

		/// <summary>
		/// Returns 0 when the current group has no options.
		/// </summary>
		private int FirstInGroup()
		{
			for (int i = 0; i < _options.Count; i++)
			{
				if (_options[i].Group == _currentGroup)
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Searches forward for the next option in the same group and does not wrap; with groups
		/// [null, "a", null], index 0 moves to 2, and index 2 stays at 2.
		/// </summary>
		private int NextInGroup()
		{
			for (int i = _currentIndex + 1; i < _options.Count; i++)
			{
				if (_options[i].Group == _currentGroup)
				{
					return i;
				}
			}
			return _currentIndex;
		}

		/// <summary>
		/// Mirror of NextInGroup: searches backward and stays put at the first option in the group.
		/// </summary>
		private int PreviousInGroup()
		{
			for (int i = _currentIndex - 1; i >= 0; i--)
			{
				if (_options[i].Group == _currentGroup)
				{
					return i;
				}
			}
			return _currentIndex;
		}

		public void PrintContent()
		{
			GUILayout.BeginVertical();

			if (_currentIndex >= 0 && _currentIndex < _options.Count)
			{
				GUILayout.Label("Selected: " + _options[_currentIndex].Text);
			}
			// Reset on every pass, so a filter only affects options after it in the same group
			// until a later filter replaces it. Filter rows themselves always print. Matching uses
			// string.Contains, which is case-sensitive.
			string filter = string.Empty;
			for (int i = 0; i < _options.Count; i++)
			{
				if (_options[i].Group == _currentGroup)
				{
					if (_options[i] is FilterDebugOption)
					{
						filter = ((_options[i]) as FilterDebugOption).Filter;
						_options[i].Print(_currentIndex == i);
					}
					else if (string.IsNullOrEmpty(filter) || _options[i].Text.Contains(filter))
					{
						_options[i].Print(_currentIndex == i);
					}
				}
			}
			GUILayout.EndVertical();
		}

		/// <summary>
		/// Keeps _currentGroup, so rebuilt options reappear in the group that was open.
		/// </summary>
		internal void Clear()
		{
			_options.Clear();
			_currentIndex = 0;
		}
	}


	public class DebugOption
	{
		protected string _text;
		protected string _group;

		public DebugOption(string text, string group)
		{
			_text = text;
			_group = group;
		}

		public string Group
		{
			get
			{
				return _group;
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
		}

		/// <summary>
		/// Non-selectable entry drawn as a label, tinted green when selected.
		/// </summary>
		public virtual void Print(bool selected)
		{
			if (selected)
			{
				SetBackgroundColor(Color.green);
			}
			GUILayout.Label(_text);
			if (selected)
			{
				RestoreBackgroundColor();
			}
		}

		public virtual void Activate()
		{

		}

		/// <summary>
		/// Holds the content colour saved by SetBackgroundColor; RestoreBackgroundColor only acts
		/// when a colour was saved.
		/// </summary>
		Color? previousColor = null;

		protected void SetBackgroundColor(Color color)
		{
			previousColor = GUI.contentColor;
			GUI.contentColor = color;
		}

		protected void RestoreBackgroundColor()
		{
			if (previousColor.HasValue)
			{
				GUI.contentColor = previousColor.Value;
				previousColor = null;
			}
		}
	}

	public class SelectableDebugOption : DebugOption
	{
		protected Action _action;

		public SelectableDebugOption(string text, Action action, string group) : base(text, group)
		{
			_action = action;
		}

		/// <summary>
		/// A mouse click runs the action here during OnGUI, outside Update. Update's group-change
		/// reselection therefore does not follow a click.
		/// </summary>
		public override void Print(bool selected)
		{
			if (selected)
			{
				SetBackgroundColor(Color.yellow);
			}
			if (GUILayout.Button(_text))
			{
				_action();
			}
			if (selected)
			{
				RestoreBackgroundColor();
			}
		}

		public override void Activate()
		{
			_action();
		}
	}

	public class FilterDebugOption : DebugOption
	{
		private string _filter = string.Empty;

		public FilterDebugOption(string text, string group) : base(text, group)
		{
		}

		public string Filter
		{
			get
			{
				return _filter;
			}
		}

		/// <summary>
		/// PrintContent reads Filter before calling this, so text typed here takes effect from the
		/// next GUI pass.
		/// </summary>
		public override void Print(bool selected)
		{
			base.Print(selected);


			_filter = GUILayout.TextField(_filter, GUILayout.Width(300));
		}
	}
}
