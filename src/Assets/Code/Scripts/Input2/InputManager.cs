/*
 * Routes raw keyboard, mouse and controller input into a set of stacked input layers, and holds
 * the mapping from raw input to game actions and axes. The constructor builds the three providers,
 * fills the InputMapper with default bindings and registers Update and LateUpdate with the update
 * provider, so each frame input flows from the providers through the mapper into every pushed
 * layer. Layers live in one stack per InputLayerGroup. Every Push or Pop first rebuilds the
 * mapper's blocked-layer list and then recomputes the single active layer. Switches of input type
 * are detected from the mapper's LastUsedInputType and drive cursor state and an
 * InputTypeChangedMessage. Rumble works only after Initialize has registered the rumble setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using GalsaNia.BlackMirror.Assets.Code.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input
{
    /// <summary>
    /// Implements both IInputManager and IInitializable; IsInitialized turns true only at the end
    /// of Initialize, after both config settings are registered.
    /// </summary>
    [InstantiateOnLoad]
    public class InputManager : IInputManager, IInitializable
    {
        public static bool UseRewired = true;

        /// <summary>
        /// Wraps one axis of one layer and eases its value toward the layer's raw reading once per
        /// LateUpdate; instances handed out by GetSmoothAxis are cached and advanced by the
        /// manager.
        /// </summary>
        public class SmoothAxis
        {
            public InputAxis Axis;
            /// <summary>
            /// Passed to Mathf.SmoothDamp as the approximate time, in seconds, to reach the target;
            /// it is also part of the cache key in GetSmoothAxis, where it is compared with exact
            /// float equality.
            /// </summary>
            public float SmoothTime;
            public InputLayer Layer;
            /// <summary>
            /// Starts at 0 and changes only in LateUpdate, so it always trails the raw axis by the
            /// easing.
            /// </summary>
            public float Value { get; private set; }
            /// <summary>
            /// True whenever the raw, unsmoothed reading is non-zero, so a released stick reads
            /// false at once while Value is still decaying toward 0.
            /// </summary>
            public bool UnsmoothedAxisActive { get; private set;  }
            /// <summary>
            /// SmoothDamp's current rate of change, carried between calls through the ref
            /// parameter; resetting it would make the easing start again from rest.
            /// </summary>
            private float velocity;

            public SmoothAxis(InputLayer layer, InputAxis axis, float smoothTime)
            {
                Axis = axis;
                SmoothTime = smoothTime;
                Layer = layer;
            }

            /// <summary>
            /// Called from InputManager.LateUpdate, after the mapper and the providers have run
            /// their own late updates.
            /// </summary>
            public void LateUpdate()
            {
                // Example: the raw axis jumps from 0 to 1 with SmoothTime 0.1; Value rises over
                // roughly a tenth of a second instead of in one frame, and eases back down the
                // same way when the raw axis returns to 0. The frame delta is SmoothDamp's default
                // Time.deltaTime.
                Value = Mathf.SmoothDamp(Value, Layer.GetAxis(Axis), ref velocity, SmoothTime);
                UnsmoothedAxisActive = Layer.GetAxis(Axis) != 0;
            }
        }

        /// <summary>
        /// Cached top layer of the first non-empty group; only UpdateActiveLayer assigns it, and
        /// Peek returns it without recomputing.
        /// </summary>
        private IInputLayer _activeLayer;
        private IMessageBus _bus;
        /// <summary>
        /// Assigned in Initialize and null until then, which makes MayRumble return false.
        /// </summary>
        private BoolConfigSetting _rumbleSetting;
        /// <summary>
        /// Input type as last applied through SetInputType; Update compares it with the mapper's
        /// LastUsedInputType to detect a switch.
        /// </summary>
        private Provider.InputType _inputType;

        /// <summary>
        /// Created once in CreateInputProviders; the binding helpers below dereference these
        /// fields, so they must be set before SetDefaultKeyBindings runs.
        /// </summary>
        private KeyboardInputProvider _keyboardInput;
        /// <summary>
        /// Always a RewiredInputProvider in the construction path shown; used for controller
        /// bindings, for rumble and for controller sprites.
        /// </summary>
        private AbstractControllerInputProvider _controllerInput;
        private MouseInputProvider _mouseInput;

        /// <summary>
        /// use Push(IInputLayer) to add an InputLayer
        /// </summary>
        private Dictionary<int, Stack<IInputLayer>> InputLayers = new Dictionary<int, Stack<IInputLayer>>();
        /// <summary>
        /// InputLayerGroup values walked each frame by SendInputToInputLayers; the other group
        /// loops call Enum.GetValues themselves. Both give ascending underlying-value order.
        /// </summary>
        private InputLayerGroup[] _layerGroups;

        /// <summary>
        /// Order is keyboard, controller, mouse, set in CreateInputProviders; CatchButtonInput,
        /// CatchAxisInput and HasAnyInput stop at the first provider that reports input, so earlier
        /// providers win when several do.
        /// </summary>
        private List<AbstractInputProvider> _allProviders = new List<AbstractInputProvider>();
        /// <summary>
        /// Every SmoothAxis created through GetSmoothAxis; each one is advanced in LateUpdate.
        /// </summary>
        private List<SmoothAxis> _smoothAxes = new List<SmoothAxis>();

        /// <summary>
        /// Holds the action and axis mappings, the blocked-layer list and LastUsedInputType; every
        /// layer receives it in UpdateInputActions.
        /// </summary>
        private InputMapper _inputMapper = new InputMapper();

        /// <summary>
        /// Providers and default bindings are built first because the mapping helpers read the
        /// provider fields. The initial SetInputType passes publish false, so the starting type
        /// sets the cursor state but sends no InputTypeChangedMessage.
        /// </summary>
        public InputManager(IUpdateProvider updateProvider, IMessageBus bus)
        {
            _bus = bus;
            CreateInputProviders();
            updateProvider.RegisterUpdate(Update, UpdateType.Input);
            updateProvider.RegisterUpdate(LateUpdate, UpdateType.InputLate);

            SetInputType(_inputMapper.LastUsedInputType, false);

            // The cast is valid because Enum.GetValues returns an array typed to the enum, ordered
            // by ascending underlying value.
            _layerGroups = (InputLayerGroup[]) Enum.GetValues(typeof(InputLayerGroup));
        }

        public Provider.InputType InputType { get { return _inputType; } }

        public InputMapper InputMapper { get { return _inputMapper; } }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Always true, so nothing holds Initialize back.
        /// </summary>
        public bool MayInitialize { get { return true; } }

        #region IInputManager stuff
        /// <summary>
        /// The layer's own Group decides which stack it joins; pushing into a group later in enum
        /// order leaves the active layer unchanged while an earlier group still holds a layer.
        /// </summary>
        public void Push(IInputLayer inputLayer)
        {
            InputLayerGroup group = inputLayer.Group;
            
            // Stacks are created lazily, keyed by the group's int value; a group that was never
            // pushed has no entry, and every lookup in this class treats that like an empty stack.
            if (!InputLayers.ContainsKey((int) group))
            {
                InputLayers.Add((int)group, new Stack<IInputLayer>());
            }

            InputLayers[(int)group].Push(inputLayer);

	        // OnPush runs before blocking and the active layer are recomputed, so the layer sees
	        // its own push first, then UpdateBlocked and, if it became the top, OnGetTopLayer.
	        inputLayer.OnPush();
	        // The blocked list is rebuilt before the active layer changes, so OnGetTopLayer and
	        // OnLeaveTopLayer handlers already see the new state through IsBlocked.
	        UpdateBlockedLayers();
	        UpdateActiveLayer();
        }

        /// <summary>
        /// Returns null without touching blocked or active state when the group has no stack or an
        /// empty one; otherwise pops, calls OnPop, then recomputes blocking and the active layer as
        /// Push does.
        /// </summary>
        public IInputLayer Pop(InputLayerGroup group)
        {
            IInputLayer toPop = null;
            Stack<IInputLayer> stack;

            if (InputLayers.TryGetValue((int)group, out stack) && stack.Any())
            {
                // OnPop runs before the recompute, so during OnPop the popped layer may still be
                // the cached active layer; if it was, UpdateActiveLayer then sends it
                // OnLeaveTopLayer.
                toPop = stack.Pop();
	            toPop.OnPop();
            }
            else
            {
                return null;
            }

	        UpdateBlockedLayers();
	        UpdateActiveLayer();

	        return toPop;
        }

	    /// <summary>
	    /// Pops the top of the first non-empty group in Enum.GetValues order, which is the same
	    /// group that supplies the active layer, so this removes the active layer whenever that
	    /// cache is current. Returns null if every group is empty.
	    /// </summary>
	    public IInputLayer Pop()
	    {
		    IInputLayer toPop = null;

		    foreach (InputLayerGroup group in Enum.GetValues(typeof(InputLayerGroup)))
		    {
			    toPop = Pop(group);

			    if (toPop != null) break; // pop from groups by declaration order
		    }

		    // When a layer was popped, Pop(group) already recomputed; this second pass yields the
		    // same blocked list and active layer, calls UpdateBlocked on the layers again, and
		    // fires no top-layer callback because the top is unchanged.
		    UpdateBlockedLayers();
		    UpdateActiveLayer();

		    return toPop;
	    }

	    /// <summary>
	    /// Returns the cached active layer, which is null when no group holds a layer.
	    /// </summary>
	    public IInputLayer Peek()
        {
            return _activeLayer;
        }

        /// <summary>
        /// Picks the top of the first non-empty group in ascending enum-value order; layers in
        /// later groups never become active while an earlier group holds any layer. Example: the
        /// first group holds A on top of B and a later group holds C, so A is active; popping A
        /// makes B active, and C only becomes active once the first group is empty.
        /// </summary>
        public void UpdateActiveLayer()
        {
            foreach (InputLayerGroup group in Enum.GetValues(typeof(InputLayerGroup)))
            {
                Stack<IInputLayer> stack;

                if (InputLayers.TryGetValue((int)group, out stack) && stack.Any())
                {
                    IInputLayer newLayer = stack.Peek();
                    // Reference comparison; callbacks fire only on an actual change, so repeated
                    // recomputes with unchanged stacks fire nothing.
                    if (_activeLayer != newLayer)
                    {
                        if (_activeLayer != null) _activeLayer.OnLeaveTopLayer();
                        _activeLayer = newLayer;
                        _activeLayer.OnGetTopLayer();
                    }

                    // Stops at the first non-empty group; later groups are never inspected.
                    return;
                }
            }

            // Reached only when every group is missing or empty; the previous layer gets
            // OnLeaveTopLayer before the reference is cleared.
            if (_activeLayer != null) _activeLayer.OnLeaveTopLayer();
            _activeLayer = null;
        }

        /// <summary>
        /// Fetches IConfig from the ServiceLocator, so that service must be registered before this
        /// runs. invert_y is registered but not stored in this class; the rumble setting is stored
        /// for MayRumble.
        /// </summary>
        public void Initialize()
        {
            IConfig config = ServiceLocator.GetService<IConfig>();
            config.RegisterSetting(new BoolConfigSetting("invert_y", false), SettingsCategory.Game,10);
            // The as cast yields null if RegisterSetting returns some other setting type, which
            // leaves rumble off instead of throwing.
            _rumbleSetting = config.RegisterSetting(new BoolConfigSetting("rumble", true), SettingsCategory.Game,11) as BoolConfigSetting;

            IsInitialized = true;
        }

        /// <summary>
        /// Does nothing unless MayRumble allows it; duration and intensity go to the controller
        /// provider unchanged.
        /// </summary>
        public void Rumble(float duration, float intensity)
        {
            if (!MayRumble()) return;

            _controllerInput.Rumble(duration, intensity);
        }

        /// <summary>
        /// Same gate as the timed overload; only the intensity is forwarded.
        /// </summary>
        public void Rumble(float intensity)
        {
            if (!MayRumble()) return;

            _controllerInput.Rumble(intensity);
        }
        #endregion

        #region setup
        /// <summary>
        /// Needs both the Controller input type and a rumble setting that exists and is on; before
        /// Initialize the setting is null, so this returns false.
        /// </summary>
        private bool MayRumble()
        {
            if (_inputType != Provider.InputType.Controller)
            {
                return false;
            }

            if (_rumbleSetting == null || !_rumbleSetting.BoolValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// go through the active input layers from top to bottom
        /// and force layers to swallow input that are completely blocked by their top layers
        /// </summary>
        private void UpdateBlockedLayers()
        {
            // Rebuilt from scratch on every call, so it reflects only the stacks as they are now.
            _inputMapper.BlockedInputLayers.Clear();

            // Turns false at the first KeepAllInput layer; from then on every layer of every later
            // group is added as blocked.
            bool passToNextGroup = true;

            foreach (InputLayerGroup group in Enum.GetValues(typeof(InputLayerGroup)))
            {
                if (InputLayers.ContainsKey((int)group))
                {
                    Stack<IInputLayer> layerStack;

                    // ContainsKey was checked just above, so TryGetValue finds the stack here.
                    InputLayers.TryGetValue((int)group, out layerStack);

                    // if input in upper groups can pass to lower groups
                    // check the upper layers for input passing and blocked layers
                    // if neither of this is true, we don't even need to check the lower layers and can simply defer the rest to the next group
                    if (passToNextGroup)
                    {
                        // Stack.ToArray lists the top of the stack first, so layers are walked top
                        // to bottom. Example: A on top with PassToNextInputGroup, then B and C; A
                        // is not blocked, B and C are, and the next group is still checked. Had A
                        // been KeepAllInput, B, C and every layer of later groups would be
                        // blocked.
                        bool passToNextLayer = true;
                        foreach (IInputLayer layer in layerStack.ToArray())
                        {
                            // A layer's blocked state depends only on the layers above it; its own
                            // PassInput affects only the layers beneath it and the later groups.
                            if (!passToNextLayer)
                            {
                                _inputMapper.BlockedInputLayers.Add(layer);
                            }

                            // Any other PassInput value lets input continue to the next layer down
                            // and to later groups.
                            if (layer.PassInput == PassInputType.KeepAllInput)
                            {
                                passToNextGroup = false;
                                passToNextLayer = false;
                            }
                            else if (layer.PassInput == PassInputType.PassToNextInputGroup)
                            {
                                passToNextLayer = false;
                            }

                            // Called as soon as this layer's blocked state is settled, but before
                            // the layers below and the later groups are added, so during this call
                            // IsBlocked is correct for this layer and those above it but not yet
                            // for those below.
                            layer.UpdateBlocked();
                        }
                    }
                    else
                    {
                        // An earlier group kept all input, so every layer here is blocked whatever
                        // its PassInput says.
                        foreach (IInputLayer layer in layerStack)
                        {
                            _inputMapper.BlockedInputLayers.Add(layer);
                            layer.UpdateBlocked();
                        }
                    }
                }
            }
        }
        #endregion

        #region updates
        /// <summary>
        /// Every layer of every group gets UpdateInputActions with the mapper, blocked ones
        /// included; blocked state is held in the mapper's BlockedInputLayers and read through
        /// IsBlocked.
        /// </summary>
        private void SendInputToInputLayers(float deltaTime)
        {
            for (int i = 0; i < _layerGroups.Length; i++)
            {
                InputLayerGroup group = _layerGroups[i];

                Stack<IInputLayer> stack;
                if (InputLayers.TryGetValue((int)group, out stack))
                {
                    _tmpStack.Clear();
                    // List.AddRange enumerates the stack top first, so layers run top to bottom.
                    // Because the loop walks the copy, a layer that pushes or pops during
                    // UpdateInputActions does not break the enumeration, which on the Stack itself
                    // would throw InvalidOperationException; a layer pushed during this pass is
                    // first called in the next frame, and one popped during it still gets this
                    // frame's call.
                    _tmpStack.AddRange(stack); // use temporary stack to avoid modifying existing stack when executing shortcuts

                    foreach (IInputLayer layer in _tmpStack)
                    {
                        layer.UpdateInputActions(_inputMapper, deltaTime);
                    }
                }
            }
        }


        /// <summary>
        /// Reused scratch list; cleared and refilled per group, so it holds only the current
        /// group's layers.
        /// </summary>
        private List<IInputLayer> _tmpStack = new List<IInputLayer>();

        /// <summary>
        /// True as soon as one provider reports input, checked in provider order; false when none
        /// does.
        /// </summary>
        public bool HasAnyInput()
        {
            foreach (AbstractInputProvider provider in _allProviders)
            {
                if (provider.HasAnyInput()) return true;
            }

            return false;
        }

        /// <summary>
        /// Runs at the UpdateType.Input stage. Layers read this frame's input first, then the
        /// ChangeInputType query runs with its result discarded, then the type comparison, so a
        /// switch detected now takes effect after the layers have already handled this frame.
        /// </summary>
        public void Update(float deltaTime)
        {
            SendInputToInputLayers(deltaTime);

	        // trigger ChangeInputType
            IsActionActivated(InputAction.ChangeInputType);

	        // detect input change and fire event
            if (_inputType != _inputMapper.LastUsedInputType)
            {
                // publish takes its default of true here, unlike in the constructor, so a runtime
                // switch updates the cursor and publishes an InputTypeChangedMessage.
                SetInputType(_inputMapper.LastUsedInputType);
            }
        }

        /// <summary>
        /// Runs at the UpdateType.InputLate stage: the mapper first, then each provider, then the
        /// smooth axes, which thereby read layer axes after the mapper and providers have finished
        /// their late updates.
        /// </summary>
        public void LateUpdate(float deltaTime)
        {
            _inputMapper.LateUpdate();

            foreach (AbstractInputProvider provider in _allProviders)
            {
                provider.LateUpdate();
            }

            foreach (SmoothAxis smoothAxis in _smoothAxes)
            {
                smoothAxis.LateUpdate();
            }
        }
        #endregion

        #region instantiate input providers and mapping setup
        /// <summary>
        /// The order of the provider list here is the priority order used by the catch methods and
        /// HasAnyInput. Default bindings are built last because every mapping helper reads these
        /// provider fields.
        /// </summary>
        private void CreateInputProviders()
        {
            _keyboardInput = new KeyboardInputProvider();
            _controllerInput = new RewiredInputProvider();
            _mouseInput = new MouseInputProvider();

            _allProviders.Add(_keyboardInput);
            _allProviders.Add(_controllerInput);
            _allProviders.Add(_mouseInput);

            SetDefaultKeyBindings();
        }

        /// <summary>
        /// listen to all types of input
        /// </summary>
        public AbstractInput CatchButtonInput(bool inverted)
        {
            // Polls each provider once, keyboard first; the first non-null input wins and records
            // that provider's type as last used, which the next Update turns into an input-type
            // switch. Returns null when no provider caught anything on this call.
            foreach (AbstractInputProvider provider in _allProviders)
            {
                AbstractInput input = provider.CatchButtonInput(inverted);

                if (input != null)
                {
                    _inputMapper.LastUsedInputType = provider.InputType;
                    return input;
                }
            }

            return null;
        }

        /// <summary>
        /// listen to all types of input
        /// </summary>
        public AbstractInput CatchAxisInput(bool inverted)
        {
            // Same polling and LastUsedInputType update as CatchButtonInput, but for axis-style
            // input.
            foreach (AbstractInputProvider provider in _allProviders)
            {
                AbstractInput input = provider.CatchAxisInput(inverted);

                if (input != null)
                {
                    _inputMapper.LastUsedInputType = provider.InputType;
                    return input;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts with ClearMappings, then creates one mapping per action and axis with its
        /// MappingsGroup and classic slot count, then adds the default raw bindings; bindings
        /// differ between console and other platforms and between debug and normal modes.
        /// </summary>
        public void SetDefaultKeyBindings()
        {
            // remove all action mappings
            ClearMappings();

            // map input values of actions used by the input layer
            foreach (InputAction action in Enum.GetValues(typeof (InputAction)))
            {
                // Each InputAction value is expected in one of these cases; a value not listed
                // reaches the default branch, which only logs a warning and creates no mapping.
                switch (action)
                {
                    case InputAction.None:
                    case InputAction.ChangeInputType:
                    case InputAction.UIUp:
                    case InputAction.UIDown:
                    case InputAction.UILeft:
                    case InputAction.UIRight:
                    case InputAction.UIPrevious:
                    case InputAction.UINext:
                    case InputAction.UIPreviousTab:
                    case InputAction.UINextTab:
                    case InputAction.SwitchAccount:
                    case InputAction.RemoveMapping:
                        // The third argument is keybindingSlotsClassic, passed to the mapper
                        // unchanged.
                        CreateActionMapping(action, MappingsGroup.NotShown, 0);
                        break;

                    case InputAction.UISubmit:
                    case InputAction.UICancel:
                    case InputAction.UIReset:
                    case InputAction.UIMenu:
                        CreateActionMapping(action, MappingsGroup.UI, 0);
                        break;

                    case InputAction.ToggleMenu:
                    case InputAction.ToggleInventory:
                    case InputAction.ToggleDiary:
                    case InputAction.ToggleQuestlog:
                    case InputAction.MoveSideways:
                    case InputAction.MoveSlowly:
                    case InputAction.SkipSequence:
                        // These actions get two classic slots; the UI, puzzle and debug actions
                        // get zero.
                        CreateActionMapping(action, MappingsGroup.Ingame, 2);
                        break;

                    case InputAction.ChoiceA:
                    case InputAction.ChoiceB:
                    case InputAction.ChoiceX:
                    case InputAction.ChoiceY:
                    case InputAction.QTEA:
                    case InputAction.QTEB:
                    case InputAction.QTEX:
                    case InputAction.QTEY:
                        CreateActionMapping(action, MappingsGroup.Ingame, 2);
                        break;

	                case InputAction.TakeOrPutDownPuzzlePiece:
	                case InputAction.RotatePuzzleCounterclockwise:
	                case InputAction.RotatePuzzleClockwise:
		                CreateActionMapping(action, MappingsGroup.Ingame, 0);
		                break;

                    case InputAction.DebugSkip:
                    case InputAction.DebugIncrease:
                    case InputAction.DebugDecrease:
                    case InputAction.DebugPos1:
                        CreateActionMapping(action, MappingsGroup.Debug, 0);
                        break;
                    default:
                        Debug.LogWarning("no action mapping created for " + action);
                        break;
                }
            }

            // map input values of axes used by the input layer
            foreach (InputAxis axis in Enum.GetValues(typeof(InputAxis)))
            {
                // Same rule for axes: a value not listed only logs a warning.
                switch (axis)
                {
                    case InputAxis.UIHorizontal:
                    case InputAxis.UIVertical:
                        CreateAxisMapping(axis, MappingsGroup.UI, 0);
                        break;

                    case InputAxis.MoveItemHorizontal:
                    case InputAxis.MoveItemVertical:
                    case InputAxis.RotateItemHorizontal:
                    case InputAxis.RotateItemVertical:
                    case InputAxis.ZoomItem:
                        CreateAxisMapping(axis, MappingsGroup.Inventory, 0);
                        break;

                    case InputAxis.MoveCharHorizontal:
                    case InputAxis.MoveCharVertical:
                    case InputAxis.RotateCameraHorizontal:
                    case InputAxis.RotateCameraVertical:
                    case InputAxis.MoveCloseupCameraHorizontal:
                    case InputAxis.MoveCloseupCameraVertical:
                    case InputAxis.MoveCircleQTEHorizontal:
                    case InputAxis.MoveCircleQTEVertical:
                    case InputAxis.MovePuzzleCursorHorizontal:
                    case InputAxis.MovePuzzleCursorVertical:
                    case InputAxis.ScrollPuzzleHorizontal:
                    case InputAxis.ScrollPuzzleVertical:
                    case InputAxis.ScrollArtGalleryHorizontal:
                    case InputAxis.ScrollArtGalleryVertical:
                    case InputAxis.ScrollDiaryEntryViewerVertical:
                    case InputAxis.ScrollQuestlogVertical:
	                case InputAxis.ScrollCreditsVertical:
                        CreateAxisMapping(axis, MappingsGroup.Ingame, 0);
                        break;

	                default:
                        Debug.LogWarning("no axis mapping created for " + axis);
                        break;
                }
            }

            // internal axis
            // a value less than 0.5 or greater than -0.5 is not enough to trigger UIAction, needs full press
            var threshold = 0.5f;
            // Example: UIHorizontal at -0.8 lies beyond the 0.5 threshold on the negative side and
            // counts for UILeft, while -0.3 does not; the positive side works the same for
            // UIRight, and UIVertical likewise for UIDown and UIUp.
            _inputMapper.AddInternalActionMapping(InputAction.UILeft, InputAxis.UIHorizontal, AxisSide.Negative, threshold);
			_inputMapper.AddInternalActionMapping(InputAction.UIRight, InputAxis.UIHorizontal, AxisSide.Positive, threshold);
			_inputMapper.AddInternalActionMapping(InputAction.UIDown, InputAxis.UIVertical, AxisSide.Negative, threshold);
			_inputMapper.AddInternalActionMapping(InputAction.UIUp, InputAxis.UIVertical, AxisSide.Positive, threshold);


			// bind raw mouse and keyboard input to actions, not on console platforms
	        if (!UnityEngine.Application.isConsolePlatform)
	        {
		        // Mouse buttons 0 and 1 both map to ChangeInputType; the same two buttons are also
		        // shared by the puzzle, QTE and skip actions below.
		        AddMouseClickActionMapping(InputAction.ChangeInputType, 0, false);
		        AddMouseClickActionMapping(InputAction.ChangeInputType, 1, false);

		        AddMouseClickActionMapping(InputAction.TakeOrPutDownPuzzlePiece, 0, false);
		        AddMouseClickActionMapping(InputAction.RotatePuzzleClockwise, 1, false);
		        AddMouseClickActionMapping(InputAction.QTEA, 0, false);
		        AddMouseClickActionMapping(InputAction.QTEB, 1, false);

		        AddMouseClickActionMapping(InputAction.QTEX, 0, false);
		        AddMouseClickActionMapping(InputAction.QTEY, 1, false);

		        AddMouseClickActionMapping(InputAction.SkipSequence, 0, false);

		        // keyboard action mappings
		        AddKeyboardActionMapping(InputAction.SkipSequence, KeyCode.Space, false);
		        AddKeyboardActionMapping(InputAction.UISubmit, KeyCode.Return, false);
		        AddKeyboardActionMapping(InputAction.UISubmit, KeyCode.KeypadEnter, false);
		        AddKeyboardActionMapping(InputAction.UISubmit, KeyCode.Space, false);
		        AddKeyboardActionMapping(InputAction.UICancel, KeyCode.Escape, false);
		        AddKeyboardActionMapping(InputAction.UIReset, KeyCode.Home, false);
		        AddKeyboardActionMapping(InputAction.UIPrevious, KeyCode.PageUp, false);
		        AddKeyboardActionMapping(InputAction.UINext, KeyCode.PageDown, false);
		        AddKeyboardActionMapping(InputAction.UINext, KeyCode.Tab, false);
		        AddKeyboardActionMapping(InputAction.UIPreviousTab, KeyCode.Home, false);
		        AddKeyboardActionMapping(InputAction.UINextTab, KeyCode.End, false);
		        AddKeyboardActionMapping(InputAction.UIMenu, KeyCode.Escape, false);

		        AddKeyboardActionMapping(InputAction.RemoveMapping, KeyCode.Delete, false);

		        AddKeyboardActionMapping(InputAction.ToggleMenu, KeyCode.M, false);
		        // Only the Inventory, Diary and Questlog keys are passed changeableByUser true;
		        // every other default binding in this method is fixed.
		        AddKeyboardActionMapping(InputAction.ToggleInventory, KeyCode.I, true);
		        AddKeyboardActionMapping(InputAction.ToggleDiary, KeyCode.J, true);
		        AddKeyboardActionMapping(InputAction.ToggleQuestlog, KeyCode.Q, true);

		        AddKeyboardActionMapping(InputAction.MoveSlowly, KeyCode.LeftShift, false);
		        AddKeyboardActionMapping(InputAction.MoveSideways, KeyCode.LeftControl, false);

		        // DebugSkip on C exists only in a debug mode, while the keypad Choice keys below
		        // exist only outside one, so the key set differs between the two modes.
		        if (DebugUtil.GetCurrentDebugMode() != DebugUtil.DebugMode.None)
		        {
			        AddKeyboardActionMapping(InputAction.DebugSkip, KeyCode.C, false);
		        }

		        AddKeyboardActionMapping(InputAction.ChoiceA, KeyCode.Alpha1, false);
		        AddKeyboardActionMapping(InputAction.ChoiceB, KeyCode.Alpha4, false);
		        AddKeyboardActionMapping(InputAction.ChoiceX, KeyCode.Alpha2, false);
		        AddKeyboardActionMapping(InputAction.ChoiceY, KeyCode.Alpha3, false);

		        // debug input overrides these inputs in the debug menu
		        if (DebugUtil.GetCurrentDebugMode() == DebugUtil.DebugMode.None)
		        {
			        AddKeyboardActionMapping(InputAction.ChoiceA, KeyCode.Keypad1, false);
			        AddKeyboardActionMapping(InputAction.ChoiceB, KeyCode.Keypad4, false);
			        AddKeyboardActionMapping(InputAction.ChoiceX, KeyCode.Keypad2, false);
			        AddKeyboardActionMapping(InputAction.ChoiceY, KeyCode.Keypad3, false);
		        }
	        }

            // controller action mappings
            AddConsoleButtonActionMapping(InputAction.UISubmit, ControllerInputButton.ButtonA, false);
            // Controller bindings are added on every platform. Several actions share a button;
            // ButtonA, for example, is bound to UISubmit, ChoiceA, QTEA, SkipSequence and
            // TakeOrPutDownPuzzlePiece.
            AddConsoleButtonActionMapping(InputAction.UICancel, ControllerInputButton.ButtonB, false);
            AddConsoleButtonActionMapping(InputAction.UIReset, ControllerInputButton.ButtonX, false);
            AddConsoleButtonActionMapping(InputAction.UIMenu, ControllerInputButton.ButtonStart, false);
            AddConsoleButtonActionMapping(InputAction.UIPrevious, ControllerInputButton.LeftBumper, false);
            AddConsoleButtonActionMapping(InputAction.UINext, ControllerInputButton.RightBumper, false);
            AddConsoleButtonActionMapping(InputAction.UIPreviousTab, ControllerInputButton.LeftTrigger, false);
            AddConsoleButtonActionMapping(InputAction.UINextTab, ControllerInputButton.RightTrigger, false);

            // ToggleInventory has two controller buttons, Back and DPadLeft.
            AddConsoleButtonActionMapping(InputAction.ToggleInventory, ControllerInputButton.ButtonBack, false);
            AddConsoleButtonActionMapping(InputAction.ToggleInventory, ControllerInputButton.DPadLeft, false);
            AddConsoleButtonActionMapping(InputAction.ToggleDiary, ControllerInputButton.DPadUp, false);
            AddConsoleButtonActionMapping(InputAction.ToggleQuestlog, ControllerInputButton.DPadDown, false);
            AddConsoleButtonActionMapping(InputAction.ToggleMenu, ControllerInputButton.DPadRight, false);

            AddConsoleButtonActionMapping(InputAction.ChoiceA, ControllerInputButton.ButtonA, false);
            AddConsoleButtonActionMapping(InputAction.ChoiceB, ControllerInputButton.ButtonB, false);
            AddConsoleButtonActionMapping(InputAction.ChoiceX, ControllerInputButton.ButtonX, false);
            AddConsoleButtonActionMapping(InputAction.ChoiceY, ControllerInputButton.ButtonY, false);

            AddConsoleButtonActionMapping(InputAction.QTEA, ControllerInputButton.ButtonA, false);
            AddConsoleButtonActionMapping(InputAction.QTEB, ControllerInputButton.ButtonB, false);
            AddConsoleButtonActionMapping(InputAction.QTEX, ControllerInputButton.ButtonX, false);
            AddConsoleButtonActionMapping(InputAction.QTEY, ControllerInputButton.ButtonY, false);

            AddConsoleButtonActionMapping(InputAction.SwitchAccount, ControllerInputButton.ButtonY, false);
            AddConsoleButtonActionMapping(InputAction.RemoveMapping, ControllerInputButton.ButtonY, false);
            AddConsoleButtonActionMapping(InputAction.MoveSideways, ControllerInputButton.RightBumper, false);
            AddConsoleButtonActionMapping(InputAction.SkipSequence, ControllerInputButton.ButtonA, false);

			AddConsoleButtonActionMapping(InputAction.TakeOrPutDownPuzzlePiece, ControllerInputButton.ButtonA, false);
			// Each rotation direction is bound to both a trigger and a bumper.
			AddConsoleButtonActionMapping(InputAction.RotatePuzzleCounterclockwise, ControllerInputButton.LeftTrigger, false);
			AddConsoleButtonActionMapping(InputAction.RotatePuzzleClockwise, ControllerInputButton.RightTrigger, false);
			AddConsoleButtonActionMapping(InputAction.RotatePuzzleCounterclockwise, ControllerInputButton.LeftBumper, false);
			AddConsoleButtonActionMapping(InputAction.RotatePuzzleClockwise, ControllerInputButton.RightBumper, false);

	        if (!UnityEngine.Application.isConsolePlatform)
	        {
		        // mouse axis mappings
		        float mouseDragSensitivity = 0.2f;
		        // The mouse button comes first: button 1 drags to move the item and button 0 drags
		        // to rotate it, each scaled by a sensitivity of 0.2; RotateItemHorizontal is the
		        // one inverted drag, matching its inverted controller binding below.
		        AddMouseDragAxisMapping(InputAxis.MoveItemHorizontal, 1, MouseAxis.X, false, false, mouseDragSensitivity);
		        AddMouseDragAxisMapping(InputAxis.MoveItemVertical, 1, MouseAxis.Y, false, false, mouseDragSensitivity);
		        AddMouseDragAxisMapping(InputAxis.RotateItemHorizontal, 0, MouseAxis.X, true, false, mouseDragSensitivity);
		        AddMouseDragAxisMapping(InputAxis.RotateItemVertical, 0, MouseAxis.Y, false, false, mouseDragSensitivity);

		        AddMouseWheelAxisMapping(InputAxis.ScrollDiaryEntryViewerVertical, false, false);
		        AddMouseWheelAxisMapping(InputAxis.ScrollQuestlogVertical, false, false);
		        // Credits scrolling uses a wheel sensibility of 10, against the default of 1 used
		        // for the diary and the questlog.
		        AddMouseWheelAxisMapping(InputAxis.ScrollCreditsVertical, false, false, 10);

		        int screenEdgeSize = 50;
		        // Screen-edge input with an edge size of 50 drives camera rotation on each mouse
		        // axis, both sides included.
		        AddMouseScreenEdgeAxisMapping(InputAxis.RotateCameraHorizontal, MouseAxis.X, false, screenEdgeSize, false);
		        AddMouseScreenEdgeAxisMapping(InputAxis.RotateCameraVertical, MouseAxis.Y, false, screenEdgeSize, false);

		        // keyboard axis mappings
		        AddKeyboardAxisMapping(InputAxis.UIHorizontal, KeyCode.LeftArrow, KeyCode.RightArrow, false);
		        // The first key of each pair is the negative side and is read as inverted input,
		        // so Down and S push UIVertical negative while Up and W push it positive. Arrow
		        // keys and WASD are bound as separate mappings on the same axis.
		        AddKeyboardAxisMapping(InputAxis.UIVertical, KeyCode.DownArrow, KeyCode.UpArrow, false);
		        AddKeyboardAxisMapping(InputAxis.UIHorizontal, KeyCode.A, KeyCode.D, false);
		        AddKeyboardAxisMapping(InputAxis.UIVertical, KeyCode.S, KeyCode.W, false);

		        AddKeyboardAxisMapping(InputAxis.MoveCharHorizontal, KeyCode.LeftArrow, KeyCode.RightArrow, false);
		        AddKeyboardAxisMapping(InputAxis.MoveCharVertical, KeyCode.DownArrow, KeyCode.UpArrow, false);
		        AddKeyboardAxisMapping(InputAxis.MoveCharHorizontal, KeyCode.A, KeyCode.D, false);
		        AddKeyboardAxisMapping(InputAxis.MoveCharVertical, KeyCode.S, KeyCode.W, false);

		        AddKeyboardAxisMapping(InputAxis.MoveCloseupCameraHorizontal, KeyCode.LeftArrow, KeyCode.RightArrow, false);
		        AddKeyboardAxisMapping(InputAxis.MoveCloseupCameraVertical, KeyCode.DownArrow, KeyCode.UpArrow, false);
		        AddKeyboardAxisMapping(InputAxis.MoveCloseupCameraHorizontal, KeyCode.A, KeyCode.D, false);
		        AddKeyboardAxisMapping(InputAxis.MoveCloseupCameraVertical, KeyCode.S, KeyCode.W, false);
	        }

			// controller axis mappings
			AddConsoleStickAxisMapping(InputAxis.UIHorizontal, ControllerInputAxis.LeftStickX, false, false);
	        // Every vertical stick axis is passed inverted true; horizontal ones are not, except
	        // RotateItemHorizontal.
	        AddConsoleStickAxisMapping(InputAxis.UIVertical, ControllerInputAxis.LeftStickY, true, false);
	        AddConsoleStickAxisMapping(InputAxis.UIHorizontal, ControllerInputAxis.RightStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.UIVertical, ControllerInputAxis.RightStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.MoveCharHorizontal, ControllerInputAxis.LeftStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.MoveCharVertical, ControllerInputAxis.LeftStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.MoveCloseupCameraHorizontal, ControllerInputAxis.LeftStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.MoveCloseupCameraVertical, ControllerInputAxis.LeftStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.MoveCircleQTEHorizontal, ControllerInputAxis.LeftStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.MoveCircleQTEVertical, ControllerInputAxis.LeftStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.MoveItemHorizontal, ControllerInputAxis.LeftStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.MoveItemVertical, ControllerInputAxis.LeftStickY, true, false);
	        AddConsoleStickAxisMapping(InputAxis.RotateItemHorizontal, ControllerInputAxis.RightStickX, true, false);
	        AddConsoleStickAxisMapping(InputAxis.RotateItemVertical, ControllerInputAxis.RightStickY, true, false);

			AddConsoleStickAxisMapping(InputAxis.MovePuzzleCursorHorizontal, ControllerInputAxis.LeftStickX, false, false);
			AddConsoleStickAxisMapping(InputAxis.MovePuzzleCursorVertical, ControllerInputAxis.LeftStickY, true, false);
			AddConsoleStickAxisMapping(InputAxis.ScrollPuzzleHorizontal, ControllerInputAxis.RightStickX, false, false);
			AddConsoleStickAxisMapping(InputAxis.ScrollPuzzleVertical, ControllerInputAxis.RightStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.ScrollArtGalleryHorizontal, ControllerInputAxis.LeftStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.ScrollArtGalleryVertical, ControllerInputAxis.LeftStickY, true, false);
            AddConsoleStickAxisMapping(InputAxis.ScrollArtGalleryHorizontal, ControllerInputAxis.RightStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.ScrollArtGalleryVertical, ControllerInputAxis.RightStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.ScrollDiaryEntryViewerVertical, ControllerInputAxis.LeftStickY, true, false);
	        AddConsoleStickAxisMapping(InputAxis.ScrollDiaryEntryViewerVertical, ControllerInputAxis.RightStickY, true, false);

	        AddConsoleStickAxisMapping(InputAxis.ScrollQuestlogVertical, ControllerInputAxis.LeftStickY, true, false);
			AddConsoleStickAxisMapping(InputAxis.ScrollQuestlogVertical, ControllerInputAxis.RightStickY, true, false);

			AddConsoleStickAxisMapping(InputAxis.ScrollCreditsVertical, ControllerInputAxis.LeftStickY, true, false);
	        AddConsoleStickAxisMapping(InputAxis.ScrollCreditsVertical, ControllerInputAxis.RightStickY, true, false);

			// ZoomItem is built from two buttons, LeftTrigger on the negative side and
			// RightTrigger on the positive side.
			AddConsoleButtonAxisMapping(InputAxis.ZoomItem, ControllerInputButton.LeftTrigger, ControllerInputButton.RightTrigger, false);
	        AddConsoleStickAxisMapping(InputAxis.RotateCameraHorizontal, ControllerInputAxis.RightStickX, false, false);
	        AddConsoleStickAxisMapping(InputAxis.RotateCameraVertical, ControllerInputAxis.RightStickY, true, false);
        }

        private void ClearMappings()
        {
            _inputMapper.ClearMappings();
        }

        // for binding raw input to axes and actions
        private void CreateActionMapping(InputAction action, MappingsGroup group, int keybindingSlotsClassic = 2)
        {
            _inputMapper.CreateActionMapping(action, group, keybindingSlotsClassic);
        }
        private void CreateAxisMapping(InputAxis axis, MappingsGroup group, int keybindingSlotsClassic = 1)
        {
            _inputMapper.CreateAxisMapping(axis, group, keybindingSlotsClassic);
        }

        // mouse
        private void AddMouseClickActionMapping(InputAction action, int mouseButton, bool changeableByUser)
        {
            _inputMapper.AddActionMapping(action, _mouseInput.GetMouseClickInput(mouseButton, false), changeableByUser);
        }
		private void AddMouseMoveAxisMapping(InputAxis axis, MouseAxis mouseAxis, bool inverted, bool changeableByUser)
		{
			_inputMapper.AddAxisMapping(axis, _mouseInput.GetMouseMoveInput(mouseAxis, inverted), changeableByUser);
		}
		private void AddMouseDragAxisMapping(InputAxis axis, int mouseButton, MouseAxis mouseAxis, bool inverted, bool changeableByUser, float sensitivity)
		{
		    _inputMapper.AddAxisMapping(axis, _mouseInput.GetMouseDragInput(mouseButton, mouseAxis, inverted, sensitivity), changeableByUser);
		}
        private void AddMouseWheelAxisMapping(InputAxis axis, bool inverted, bool changeableByUser, float sensibility = 1 )
        {
            // Wheel input reads both directions with 0 as the fourth argument; only inversion and
            // sensibility vary between calls.
            _inputMapper.AddAxisMapping(axis, _mouseInput.GetMouseWheelInput(AxisSide.Both, inverted, 0, sensibility), changeableByUser);
        }
		private void AddMouseScreenEdgeAxisMapping(InputAxis axis, MouseAxis mouseAxis, bool inverted, int edgeSize, bool changeableByUser)
		{
			_inputMapper.AddAxisMapping(axis, _mouseInput.GetMouseScreenEdgeInput(mouseAxis, AxisSide.Both, inverted, edgeSize), changeableByUser);
		}
        
        // keyboard
        private void AddKeyboardActionMapping(InputAction action, KeyCode keyCode, bool changeableByUser)
        {
            _inputMapper.AddActionMapping(action, _keyboardInput.GetKeyCodeInput(keyCode, false), changeableByUser);
        }
        private void AddKeyboardAxisMapping(InputAxis axis, KeyCode keyCode, bool inverted, bool changeableByUser)
        {
            _inputMapper.AddAxisMapping(axis, _keyboardInput.GetKeyCodeInput(keyCode, inverted), changeableByUser);
        }
        private void AddKeyboardAxisMapping(InputAxis axis, KeyCode negativeKeyCode, KeyCode positiveKeyCode, bool changeableByUser)
        {
            // Combines two key inputs into one axis: the negative key is created inverted and the
            // positive key normal.
            _inputMapper.AddAxisMapping(axis, new CombinedAxisInput(
                _keyboardInput.GetKeyCodeInput(negativeKeyCode, true),
                _keyboardInput.GetKeyCodeInput(positiveKeyCode, false)), changeableByUser);
        }

        // controller
        private void AddConsoleButtonActionMapping(InputAction action, ControllerInputButton button, bool changeableByUser)
        {
            _inputMapper.AddActionMapping(action, _controllerInput.GetButtonInput(button, false), changeableByUser);
        }
        private void AddConsoleStickAxisMapping(InputAxis axis, ControllerInputAxis stick, bool inverted, bool changeableByUser)
        {
            _inputMapper.AddAxisMapping(axis, _controllerInput.GetAxisInput(stick, inverted), changeableByUser);
        }
        private void AddConsoleButtonAxisMapping(InputAxis axis, ControllerInputButton negativeButton, ControllerInputButton positiveButton, bool changeableByUser)
        {
            // The controller provider builds one axis input from the negative and positive button
            // pair.
            _inputMapper.AddAxisMapping(axis, _controllerInput.GetAxisInput(negativeButton, positiveButton), changeableByUser);
        }
        private void AddConsoleStickActionMapping(InputAction action, ControllerInputAxis stick, AxisSide side, bool changeableByUser = false)
        {
            _inputMapper.AddActionMapping(action, _controllerInput.GetButtonInput(stick, side, false), changeableByUser);
        }
        #endregion

        // get or set the state of the input manager (input type classic/dualshock)
        // if publish is true the input manager should send out an input change event
        protected virtual void SetInputType(Provider.InputType type, bool publish = true)
        {
            _inputType = type;

            // show cursor if method is classic and switched to classic
            bool debugModeIsNone = DebugUtil.GetCurrentDebugMode() == DebugUtil.DebugMode.None;
            // Outside debug mode, Classic shows the cursor confined to the game window and
            // Controller hides and locks it; in any debug mode, or for any other type, the cursor
            // is shown and unlocked.
            if (debugModeIsNone && type == Provider.InputType.Classic)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.Confined;
            }
            else
            {
                if (debugModeIsNone && type == Provider.InputType.Controller)
                {
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                }
                else
                {
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
            }

            // A null bus skips the message without failing; the message carries this manager and
            // the new type.
            if (_bus != null && publish)
            {
                _bus.Publish(new Messages.InputTypeChangedMessage(this, _inputType));
            }
        }

        public bool IsActionActivated(InputAction action)
        {
            return _inputMapper.IsActionActivated(action);
        }

		public bool IsActionActive(InputAction action)
		{
			return _inputMapper.IsActionActive(action);
		}

		public bool IsActionDeactivated(InputAction action)
		{
			return _inputMapper.IsActionDeactivated(action);
		}

        public float GetAxis(InputAxis axis)
        {
            return _inputMapper.GetAxis(axis);
        }

        public SmoothAxis GetSmoothAxis(InputLayer layer, InputAxis axis, float smoothTime)
        {
            // The cache key is layer, axis and smoothTime together, with exact float comparison;
            // asking for the same axis with a different smooth time creates a second,
            // independently eased instance.
            SmoothAxis smoothAxis = _smoothAxes.Find(smooth => smooth.Layer == layer && smooth.Axis == axis && smooth.SmoothTime == smoothTime);

            if (smoothAxis == null)
            {
                smoothAxis = new SmoothAxis(layer, axis, smoothTime);
                // From now on this entry is advanced in every LateUpdate.
                _smoothAxes.Add(smoothAxis);
            }

            return smoothAxis;
        }

        public bool IsBlocked(IInputLayer layer)
        {
            // Reads the list built by UpdateBlockedLayers, so it reflects the stacks as of the
            // last Push or Pop.
            return _inputMapper.BlockedInputLayers.Contains(layer);
        }

		public Sprite GetActionSpriteForCurrentInput(InputAction action, string variantName = null)
	    {
		    Sprite sprite = null;
		    // Controller asks the controller provider; Classic tries mouse then keyboard, so a
		    // mouse binding's sprite wins when both exist; any other input type returns null.
		    switch (InputType)
		    {
			    case  GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Controller:
				    sprite = _inputMapper.GetFirstActionSprite(action, variantName, _controllerInput);
				    break;

				case GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Classic:
				    sprite = _inputMapper.GetFirstActionSprite(action, variantName, _mouseInput);
                    if (sprite == null)
                    {
				        sprite = _inputMapper.GetFirstActionSprite(action, variantName, _keyboardInput);
				    }
				    break;
		    }

		    return sprite;
	    }

	    public Sprite GetAxisSpriteForCurrentInput(InputAxis axis)
	    {
			Sprite sprite = null;
			// Same provider choice and mouse-then-keyboard fallback as the action version; any
			// other input type returns null.
			switch (InputType)
			{
				case GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Controller:
					sprite = _inputMapper.GetFirstAxisSprite(axis, _controllerInput);
					break;

				case GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Classic:
					sprite = _inputMapper.GetFirstAxisSprite(axis, _mouseInput);
			        if (sprite == null)
			        {
				        sprite = _inputMapper.GetFirstAxisSprite(axis, _keyboardInput);
				    }
					break;
			}

			return sprite;
		}
	}
}
