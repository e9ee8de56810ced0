/*
 * Runs a jigsaw puzzle screen. It loads a puzzle asset's 3D representation under PuzzleMeshParent
 * and renders it through PuzzleRenderCamera into the Viewport rectangle. The player moves an
 * on-screen cursor with mouse or controller to pick up, drag, rotate and drop pieces. Each frame,
 * UpdatePuzzle (registered in Initialize) moves the cursor, scrolls the camera when the cursor is
 * pushed past the viewport edge, and drags the selected piece. Dropping a piece combines it with
 * the pieces that snap to it; a solved result is stored on the component while the game runs, or
 * in config otherwise. Leaving or reshuffling an unsolved puzzle first asks for confirmation.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.JigsawPuzzle;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	public class PuzzleViewModel : AssetLoadingViewModel, IPuzzleView
	{
		/// <summary>
		/// Height step per drawing index used by UpdateDrawingOrder: a piece with index 5 sits at
		/// local y 0.005, so pieces with higher indices lie above lower ones on the ground plane.
		/// </summary>
		public const float YOffsetForOrdering = 0.001f;
		public Button CloseButton;
		public Button ReshuffleButton;
		public Light PuzzleLight;
		
		private IMenuStateMachine _menuStateMachine;
		private IAssetFactory _assetFactory;
		private IIngameInputManager _ingameInput;
		private IGameControl _gameControl;
		private IConfig _config;
		private ITimeScaleManager _timeScaleManager;
		
		public RectTransform PuzzleCursor;
		public RectTransform Viewport;
		public RectTransform ViewportBackground;
		public float CursorSpeed = 1f;
		
		private bool _locked = false;
		/// <summary>
		/// Setting the lock adds or removes the back action at once; if no input layer exists yet,
		/// CreateInputLayer and OnShowFinished apply the current value later.
		/// </summary>
		public bool PuzzleLocked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				SetBackActionActive(!_locked);
			}
		}
		
		public Transform PuzzleMeshParent;
		public Camera PuzzleRenderCamera;
		public GameObject LoadingIndicator;
		
		private bool _active = false;
		private JigsawPuzzle.JigsawPuzzle _currentPuzzle;
		private IPuzzleAssetComponent _currentPuzzleComponent;
		/// <summary>
		/// Horizontal plane at y = 0 that cursor rays are cast onto for dragging pieces.
		/// </summary>
		private Plane GroundPlane = new Plane(Vector3.up, 0);
		
		private Notification _backNotification;
		private Notification _reshuffleNotification;
		
		/// <summary>
		/// Records whether UICancel is currently registered, so SetBackActionActive registers and
		/// unregisters it only once per change.
		/// </summary>
		private bool _backActionActive = false;
		
		/// <summary>
		/// Resolves its services, registers itself as the IPuzzleView service, and hooks
		/// UpdatePuzzle into the per-frame update provider.
		/// </summary>
		public override void Initialize(IUserInterfaceManager interfaceManager)
		{
			_menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
			_assetFactory = ServiceLocator.GetService<IAssetFactory>();
			_ingameInput = ServiceLocator.GetService<IIngameInputManager>();
			_gameControl = ServiceLocator.GetService<IGameControl>();
			_config = ServiceLocator.GetService<IConfig>();
			_timeScaleManager = ServiceLocator.GetService<ITimeScaleManager>();
			
			base.Initialize(interfaceManager);
			
			ServiceLocator.Instance.RegisterInstance<IPuzzleView>(this);
			
			ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(UpdatePuzzle);
		}
		
		protected override void InitializeInputType(InputType type)
		{
			base.InitializeInputType(type);
			
			UpdatePuzzleCursorVisibility(type);
		}
		
		public override void OnInputTypeChanged(GalsaNia.BlackMirror.Assets.Code.Scripts.Messages.InputTypeChangedMessage message)
		{
			base.OnInputTypeChanged(message);
			
			UpdatePuzzleCursorVisibility(message.InputType);
		}
		
		/// <summary>
		/// Shows the cursor only for non-controller input while the puzzle is unsolved; a null
		/// component counts as unsolved.
		/// </summary>
		private void UpdatePuzzleCursorVisibility(InputType type)
		{
			PuzzleCursor.gameObject.SetActive(type != InputType.Controller && !IsPuzzleSolved(_currentPuzzleComponent));
		}
		
		protected override void LocalizeContent()
		{
			base.LocalizeContent();
			
			CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_close", "Close");
			ReshuffleButton.GetComponentInChildren<Text>(true).text = Localize("ui_puzzle_reshuffle", "Reshuffle");
		}
		
		protected override void RegisterActions()
		{
			base.RegisterActions();
			
			InputLayer.AddFooterElement(new FooterElement(InputAction.QTEA, "ui_puzzle_interact", "Interact"));
			InputLayer.AddFooterElement(InputAction.UIReset, "ui_puzzle_reshuffle", "Reshuffle");
			InputLayer.AddFooterElement(new FooterElement(InputAction.RotatePuzzleClockwise, "ui_puzzle_rotate", "Rotate", "Axis"));
			
			// UICancel is not registered here; SetBackActionActive adds or removes it depending on
			// the lock.
			InputLayer.RegisterAction(InputAction.TakeOrPutDownPuzzlePiece, OnAction);
			InputLayer.RegisterAction(InputAction.UIReset, OnAction, ReshuffleButton);
			InputLayer.RegisterAction(InputAction.RotatePuzzleCounterclockwise, OnAction);
			InputLayer.RegisterAction(InputAction.RotatePuzzleClockwise, OnAction);
			
			// DebugSkip marks the current puzzle solved at once.
			InputLayer.RegisterAction(InputAction.DebugSkip, OnAction);
		}
		
		/// <summary>
		/// Lets the base class handle the action first; only pressed, still-unhandled actions reach
		/// the switch, and each matched case marks the action handled.
		/// </summary>
		protected override bool OnAction(InputAction action, InputState state, bool handled)
		{
			handled |= base.OnAction(action, state, handled);
			
			if(state == InputState.Pressed && !handled)
			{
				switch(action)
				{
					case InputAction.TakeOrPutDownPuzzlePiece:
						PlayUISound(UISoundType.ClickDefault);
						TakeOrPutDownPiece();
						handled = true;
						break;
					case InputAction.UIReset:
						PlayUISound (UISoundType.ClickDefault);
						ShowReshuffleNotification();
						handled = true;
						break;
					case InputAction.RotatePuzzleCounterclockwise:
						PlayUISound(UISoundType.ClickDefault);
						RotatePiece(false);
						handled = true;
						break;
					case InputAction.RotatePuzzleClockwise:
						PlayUISound(UISoundType.ClickDefault);
						RotatePiece(true);
						handled = true;
						break;
					case InputAction.UICancel:
						// A solved or absent puzzle is left directly; an unsolved one asks for
						// confirmation because piece positions are lost.
						if(IsShownPuzzleSolved())
						{
							PlayUISound(UISoundType.ClickBack);
							_menuStateMachine.StartTransition("Back");
						}
						else
						{
							PlayUISound (UISoundType.ClickDefault);
							ShowBackNotification();
						}
						handled = true;
						break;
					case InputAction.DebugSkip:
						SolvePuzzle();
						handled = true;
						break;
					default:
						Debug.LogWarning("action " + action + " not implemented");
						break;
				}
			}
			 
			return handled;
		}
		
		private void ShowBackNotification()
		{
			// Both buttons route to the same handler, which tells Cancel and Submit apart by the
			// action.
			_backNotification = new Notification(50,
				new List<NotificationResult>() { new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", BackNotificationHandler), new NotificationResult(InputAction.UISubmit, "ui_confirm", "Confirm", BackNotificationHandler) }, 
				"notification_leavepuzzle_description", "Do you really want to abort the puzzle? Piece positions will not be saved.");
			Notifications.AddNotification(_backNotification);
		}
		
		/// <summary>
		/// Any pressed, unhandled action closes the notification, including actions other than
		/// Submit and Cancel; only Submit leaves the puzzle.
		/// </summary>
		private bool BackNotificationHandler(InputAction action, InputState state, bool handled)
		{
			if(state == InputState.Pressed && !handled)
			{
				switch(action)
				{
					case InputAction.UISubmit:
						PlayUISound(UISoundType.ClickConfirm);
						_menuStateMachine.StartTransition("Back");
						handled = true;
						break;
					case InputAction.UICancel:
						PlayUISound(UISoundType.ClickAbort);
						handled = true;
						break;
				}
				
				Notifications.RemoveNotification(_backNotification);
			}
			
			return handled;
		}
		
		private void ShowReshuffleNotification()
		{
			_reshuffleNotification = new Notification(50,
				new List<NotificationResult>() { new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", ReshuffleNotificationHandler), new NotificationResult(InputAction.UISubmit, "ui_confirm", "Confirm", ReshuffleNotificationHandler) }, 
				"notification_reshufflepuzzle_description", "Do you really want to reshuffle the puzzle?");
			Notifications.AddNotification(_reshuffleNotification);
		}
		
		/// <summary>
		/// Same pattern as the back handler: only Submit reshuffles, and any pressed, unhandled
		/// action dismisses the notification.
		/// </summary>
		private bool ReshuffleNotificationHandler(InputAction action, InputState state, bool handled)
		{
			if(state == InputState.Pressed && !handled)
			{
				switch(action)
				{
					case InputAction.UISubmit:
						PlayUISound(UISoundType.ClickConfirm);
						ReshufflePuzzle();
						handled = true;
						break;
					case InputAction.UICancel:
						PlayUISound(UISoundType.ClickAbort);
						handled = true;
						break;
				}
				
				Notifications.RemoveNotification(_reshuffleNotification);
			}
			
			return handled;
		}
		
		/// <summary>
		/// Cursor visibility is refreshed afterwards because it depends on the solved state.
		/// </summary>
		private void ReshufflePuzzle()
		{
			_currentPuzzle.Reshuffle();
			UpdatePuzzleCursorVisibility(_input.InputType);
		}
		
		protected override void SelectDefaultElement()
		{
			// Clears UI selection so that no button is focused while the cursor is used.
			EventSystem.current.SetSelectedGameObject(null);
		}
		
		public void SolvePuzzle()
		{
			SetPuzzleSolved(_currentPuzzleComponent, true);
		}
		
		/// <summary>
		/// Acts only while the menu's next state id contains "Puzzle"; unlocking first restores the
		/// back action before transitioning away.
		/// </summary>
		public void ClosePuzzle()
		{
			if (_menuStateMachine.NextStateId.Contains("Puzzle"))
			{
				PuzzleLocked = false;
				_menuStateMachine.StartTransition("Back");
			}
			else
			{
				Debug.LogWarning("Cannot close puzzle. Puzzle is not opened.");
			}
		}
		
		/// <summary>
		/// Loads the asset only when it differs from the one already requested, so reopening the
		/// same puzzle reuses it; the transition to the puzzle state follows either way.
		/// </summary>
		public void SetShownPuzzle(IPuzzleAssetComponent puzzleAsset, bool lockPuzzle)
		{
			PuzzleLocked = lockPuzzle;
			if(_requestedAsset != puzzleAsset)
				PreloadAsset(puzzleAsset);
			
			_menuStateMachine.StartTransition("Puzzle");
		}
		
		/// <summary>
		/// Clears puzzle references so update and input code see no puzzle while loading; the
		/// indicator shows only when a real asset is loading, not when unloading with null.
		/// </summary>
		protected override void OnPreloadAssetStarted(IAssetRepresentationComponent assetComponent)
		{
			PuzzleMeshParent.gameObject.SetActive(false);
			LoadingIndicator.SetActive(assetComponent != null);
			_currentPuzzle = null;
			_currentPuzzleComponent = null;
			_selectedPiece = null;
		}
		
		/// <summary>
		/// Polls the instantiation job once per frame until it reports done.
		/// </summary>
		protected override IEnumerator InstantiateAssetAsync(IAssetRepresentationComponent assetComponent)
		{
			if(assetComponent != null)
			{
				IJob instantiation = _assetFactory.InstantiatePuzzleRepresentation(assetComponent.Owner, PuzzleMeshParent);
				while(!instantiation.IsDone)
					yield return null;
			}
		}
		
		/// <summary>
		/// An already solved puzzle goes through SolvePuzzle, which centers and resets the pieces;
		/// otherwise the parent and camera are reset, the camera one unit above, and the cursor
		/// goes to the viewport centre.
		/// </summary>
		protected override void OnInstantiatedAsset(IAssetRepresentationComponent assetComponent)
		{
			base.OnInstantiatedAsset(assetComponent);
			
			if(assetComponent != null)
			{
				_currentPuzzle = PuzzleMeshParent.transform.GetComponentInChildren<JigsawPuzzle.JigsawPuzzle>();
				_currentPuzzleComponent = assetComponent as IPuzzleAssetComponent;
				
				if(IsPuzzleSolved(_currentPuzzleComponent))
				{
					SolvePuzzle();
				}
				else
				{
					PuzzleMeshParent.transform.localPosition = new Vector3(0, 0, 0);
					PuzzleRenderCamera.transform.localPosition = new Vector3(0, 1, 0);
					PuzzleCursor.anchorMin = PuzzleCursor.anchorMax = new Vector2(0.5f, 0.5f);
					UpdatePuzzleCursorVisibility(_input.InputType);
					UpdateDrawingOrder();
				}
			}
			
			PuzzleMeshParent.gameObject.SetActive(assetComponent != null);
			LoadingIndicator.SetActive(false);
		}
		
		/// <summary>
		/// A null destruction job is treated as already finished.
		/// </summary>
		protected override IEnumerator DestroyAssetAsync(IAssetRepresentationComponent assetComponent)
		{
			if(assetComponent == null)
				yield break;
			
			IJob destruction = _assetFactory.DestroyPuzzleRepresentation(assetComponent.Owner);
			while(destruction != null && !destruction.IsDone)
				yield return null;
		}
		
		protected override void CreateInputLayer()
		{
			base.CreateInputLayer();
			
			SetBackActionActive(!PuzzleLocked);
		}
		
		public override void OnShowStarted()
		{
			ServiceLocator.GetService<ISoundManager>().PlayMusic(101, "bm_inspection");
			
			// Game time is paused under the minigame cause for as long as the screen is shown;
			// OnHideFinished resumes it.
			_timeScaleManager.Pause(PauseCause.Minigame);
			ViewportBackground.gameObject.SetActive(true);
			
			ServiceLocator.GetService<IMenuHeader>().Blur(false);

			base.OnShowStarted();
		}
		
		public override void OnShowFinished()
		{
			base.OnShowFinished();
			
			PuzzleRenderCamera.enabled = true;
			
			if(PuzzleLight != null)
				PuzzleLight.enabled = true;
			
			SetBackActionActive(!PuzzleLocked);
			
			// Maps the viewport's anchors to the camera's normalized rect, e.g. anchors (0.1,
			// 0.2)–(0.9, 0.8) give x 0.1, y 0.2, width 0.8, height 0.6.
			PuzzleRenderCamera.rect = new Rect(Viewport.anchorMin.x, Viewport.anchorMin.y, Viewport.anchorMax.x - Viewport.anchorMin.x, Viewport.anchorMax.y - Viewport.anchorMin.y);
			
			ViewportBackground.anchorMin = Viewport.anchorMin;
			ViewportBackground.anchorMax = Viewport.anchorMax;
			
			// Set last so per-frame puzzle updates begin only after camera and viewport are set
			// up.
			_active = true;
			
			_bus.Publish(new ToggledPuzzleMessage(this, true));
		}
		
		public override void OnHideStarted()
		{		
			base.OnHideStarted();
			
			// Cleared before unloading so UpdatePuzzle stops touching the puzzle being released.
			_active = false;
			
			PuzzleRenderCamera.enabled = false;
			
			// Requesting a null asset unloads the current puzzle representation.
			PreloadAsset(null);

			if(PuzzleLight != null)
				PuzzleLight.enabled = false;
		}
		
		public override void OnHideFinished()
		{
			base.OnHideFinished();
			
			ViewportBackground.gameObject.SetActive(false);
			
			ServiceLocator.GetService<IMenuHeader>().Unblur();
			
			_timeScaleManager.Resume(PauseCause.Minigame);
			ServiceLocator.GetService<ISoundManager>().StopMusic(0.5f);
			
			_bus.Publish(new ToggledPuzzleMessage(this, false));
		}
		
		/// <summary>
		/// Switches together the UICancel registration, the "puzzle" blocker on the menu toggle,
		/// the Back footer entry and the close button. Nothing happens, and the flag stays
		/// unchanged, while InputLayer is null or the requested state already holds.
		/// </summary>
		private void SetBackActionActive(bool active)
		{
			if(!_backActionActive && active && InputLayer != null)
			{
				InputLayer.RegisterAction(InputAction.UICancel, OnAction, CloseButton);
				_ingameInput.MenuToggle.RemoveInputBlocker("puzzle");
				InputLayer.AddFooterElement(InputAction.UICancel, "ui_back", "Back");
				CloseButton.interactable = true;
				_backActionActive = true;
			}
			else if(_backActionActive && !active && InputLayer != null)
			{
				InputLayer.UnregisterAction(InputAction.UICancel, OnAction, CloseButton);
				_ingameInput.MenuToggle.AddInputBlocker("puzzle");
				InputLayer.RemoveFooterElement(InputAction.UICancel, "ui_back");
				CloseButton.interactable = false;
				_backActionActive = false;
			}
		}
		
		#region Puzzle Interaction
		
		/// <summary>
		/// While the game runs the component's Solved flag decides; otherwise the config entry
		/// keyed by the owner id must equal "True".
		/// </summary>
		private bool IsPuzzleSolved(IPuzzleAssetComponent puzzle)
		{
			if(puzzle == null)
				return false;
			
			if(_gameControl.IsGameRunning)
			{
				return puzzle.Solved;
			}
			else
			{
				return _config.HasValue(puzzle.Owner.Id) && _config.GetValue(puzzle.Owner.Id) == bool.TrueString;
			}
		}
		
		/// <summary>
		/// No loaded puzzle counts as solved, which stops UpdatePuzzle and lets Cancel leave
		/// without confirmation.
		/// </summary>
		private bool IsShownPuzzleSolved()
		{
			return _currentPuzzle == null || _currentPuzzle.IsSolved();
		}
		
		/// <summary>
		/// Resets parent and camera to their default positions and passes true to ResetPieces.
		/// </summary>
		private void CenterSolvedPuzzle()
		{
			PuzzleMeshParent.transform.localPosition = new Vector3(0, 0, 0);
			PuzzleRenderCamera.transform.localPosition = new Vector3(0, 1, 0);
			
			if(_currentPuzzle != null)
				_currentPuzzle.ResetPieces(true);
			
			UpdatePuzzleCursorVisibility(_input.InputType);
		}
		
		/// <summary>
		/// While the game runs it sets the flag and publishes PuzzleSolvedMessage on every call,
		/// even if nothing changed; otherwise config is written and applied only when the value
		/// changes. Centering runs in both cases.
		/// </summary>
		private void SetPuzzleSolved(IPuzzleAssetComponent puzzle, bool solved)
		{
			if(_gameControl.IsGameRunning)
			{
				puzzle.Solved = solved;
				
				ServiceLocator.GetService<IMessageBus>().Publish(new PuzzleSolvedMessage(this, puzzle.Owner.Id));
			}
			else if(IsPuzzleSolved(puzzle) != solved)
			{
				_config.SetValue(puzzle.Owner.Id, solved.ToString());
				_config.Apply();
			}
			
			CenterSolvedPuzzle();
		}
		
		#endregion
		
		#region PuzzleCursor
		
		private JigsawPuzzlePiece _selectedPiece = null;
		/// <summary>
		/// Selecting a piece stores its offset from the cursor's ground point so dragging keeps
		/// that grip. E.g. a piece at (2, 0, 3) with the cursor hitting (1.5, 0, 3.5) gives offset
		/// (0.5, 0, −0.5).
		/// </summary>
		public JigsawPuzzlePiece SelectedPiece
		{
			get { return _selectedPiece; }
			set
			{
				_selectedPiece = value;
				if(_selectedPiece != null)
					_dragOffset = _selectedPiece.transform.position - GetPosOnGroundPlane();
				UpdateDrawingOrder();
			}
		}
		
		private Vector3 _dragOffset;
		/// <summary>
		/// Returns Vector3.zero when the cursor ray does not hit the plane.
		/// </summary>
		private Vector3 GetPosOnGroundPlane()
		{
			Ray screenPointRay = PuzzleRenderCamera.ViewportPointToRay(CursorPositionOnViewport);
			float distance;
			if (GroundPlane.Raycast (screenPointRay, out distance))
			{
				Vector3 hitPoint = screenPointRay.GetPoint(distance);
				return hitPoint;
			}
			return Vector3.zero;
		}
		
		/// <summary>
		/// Moves the selected piece to the last sibling, then sets each piece's height from its
		/// drawing index. Pieces in a group use the parent's index, so the whole group shares one
		/// height.
		/// </summary>
		private void UpdateDrawingOrder()
		{
			if(_currentPuzzle == null)
				return;
			
			if(_selectedPiece != null)
			{
				_selectedPiece.transform.SetAsLastSibling();
			}
			
			foreach(JigsawPuzzlePiece p in _currentPuzzle.Pieces)
			{
				int drawingIndex = p.DrawingIndex;
				
				if(p.Parent != null)
					drawingIndex = p.Parent.DrawingIndex;
				
				Vector3 pos = p.transform.localPosition;
				pos.y = YOffsetForOrdering * drawingIndex;
				p.transform.localPosition = pos;
			}
		}
		
		/// <summary>
		/// A held piece is dropped and checked for snapping; otherwise the piece under the cursor
		/// is picked up, or null if none is hit.
		/// </summary>
		private void TakeOrPutDownPiece()
		{
			if(SelectedPiece != null)
			{
				CheckSnapping(SelectedPiece);
				SelectedPiece = null;
			}
			else
			{
				JigsawPuzzlePiece piece = RaycastPuzzlePiece();
				SelectedPiece = piece;
			}
		}
		
		/// <summary>
		/// A piece in a group turns the whole group around itself; a lone piece rotates in place.
		/// </summary>
		private void RotatePiece(bool clockwise)
		{
			if(SelectedPiece == null)
				return;
			
			if(SelectedPiece.Parent != null)
			{
				SelectedPiece.Parent.RotateAround(SelectedPiece, clockwise);
			}
			else
			{
				SelectedPiece.Rotate(clockwise);
			}
		}
		
		/// <summary>
		/// Subtracts the offset, x to x and y to z, then clamps the position to MaxCameraMovement,
		/// whose y range limits z.
		/// </summary>
		private void MoveCamera(Vector2 v)
		{
			Rect range = _currentPuzzle.MaxCameraMovement;
			
			Vector3 pos = PuzzleRenderCamera.transform.position;
			
			pos -= new Vector3(v.x, 0, v.y);
			pos.x = Mathf.Clamp(pos.x, range.min.x, range.max.x);
			pos.z = Mathf.Clamp(pos.z, range.min.y, range.max.y);
			
			PuzzleRenderCamera.transform.position = pos;
		}
		
		/// <summary>
		/// Converts a point to 0–1 coordinates within the rect; a zero-sized axis yields 0. E.g.
		/// rect x −400, width 800, point x 0 gives 0.5.
		/// </summary>
		private Vector2 PointToLocal(Rect rect, Vector2 point)
		{
			Vector2 local = Vector2.zero;
			
			if(rect.width > 0)
			{
				local.x = (point.x - rect.x) / rect.width;
			}
			
			if(rect.height > 0)
			{
				local.y = (point.y - rect.y) / rect.height;
			}
			
			return local;
		}
		
		private void UpdatePuzzle(float deltaTime)
		{
			// Runs only while the screen is fully shown, the puzzle is visible and still unsolved.
			if(_active && PuzzleMeshParent.gameObject.activeInHierarchy && !IsShownPuzzleSolved())
			{
				Vector2 newCursorPos = new Vector2();
				
				float aspectRatio = Viewport.rect.width / Viewport.rect.height;
				
				switch(_input.InputType)
				{
					case InputType.Controller:
					
						//MOVE CURSOR
						Vector2 move = deltaTime * CursorSpeed * new Vector2(InputLayer.GetAxis(InputAxis.MovePuzzleCursorHorizontal), InputLayer.GetAxis(InputAxis.MovePuzzleCursorVertical));
						
						// Vertical motion is scaled by the aspect ratio so that equal axis input
						// covers equal screen distance horizontally and vertically.
						newCursorPos = new Vector2(PuzzleCursor.anchorMax.x + move.x, PuzzleCursor.anchorMax.y + aspectRatio * move.y);
						
						break;
					case InputType.Classic:
						
						Vector2 screenPos;
						Canvas canvas = GetComponentInParent<Canvas>();
						RectTransformUtility.ScreenPointToLocalPointInRectangle(Viewport, UnityEngine.Input.mousePosition, canvas.worldCamera, out screenPos);
						
						newCursorPos = PointToLocal(Viewport.rect, screenPos);
						
						float margin = deltaTime * CursorSpeed;
						
						// Lets the mouse overshoot the viewport by at most one frame of cursor
						// speed, so edge scrolling is no faster than with a controller.
						newCursorPos = new Vector2(Mathf.Clamp(newCursorPos.x, -margin, 1 + margin), Mathf.Clamp(newCursorPos.y, -aspectRatio * margin, 1 + aspectRatio * margin));
						
						break;
				}
				
				// Whatever lies beyond 0–1 is cut off the cursor and becomes camera scrolling
				// instead. E.g. x 1.02 keeps the cursor at 1 and scrolls by 0.02.
				Vector2 limitedPos = new Vector2(Mathf.Clamp01(newCursorPos.x), Mathf.Clamp01(newCursorPos.y));
				
				PuzzleCursor.anchorMin = PuzzleCursor.anchorMax = limitedPos;
				
				Vector2 diff = newCursorPos - limitedPos;
				
				// Converts the vertical overshoot back into the same units as the horizontal one,
				// undoing the aspect scaling.
				diff.y = diff.y / aspectRatio;
				
				// Explicit scroll axes add to the edge overshoot, so both can move the camera at
				// once.
				diff += deltaTime * new Vector2(InputLayer.GetAxis(InputAxis.ScrollPuzzleHorizontal), InputLayer.GetAxis(InputAxis.ScrollPuzzleVertical));
				
				MoveCamera(_currentPuzzle.ScrollSpeed * diff);
				
				if(SelectedPiece != null)
				{
					Vector3 oldPos = SelectedPiece.transform.position;
					
					Vector3 newPos = GetPosOnGroundPlane() + _dragOffset;
					
					// update position
					Vector2 posDiff = new Vector2(newPos.x - oldPos.x, newPos.z - oldPos.z);
					
					if(SelectedPiece.Parent != null)
					{
						SelectedPiece.Parent.Move(posDiff);
					}
					else
					{
						SelectedPiece.Position += posDiff;
					}
				}
			}
		}
		
		private Vector3 CursorPositionOnViewport
		{
			get
			{
				return new Vector3(PuzzleCursor.anchorMax.x, PuzzleCursor.anchorMax.y, 0);
			}
		}
		
		private JigsawPuzzlePiece RaycastPuzzlePiece()
		{
			Ray r = PuzzleRenderCamera.ViewportPointToRay(CursorPositionOnViewport);
			
			JigsawPuzzlePiece target = null;
			float targetDistance = float.PositiveInfinity;
			
			// RaycastAll returns hits in no set order, so the loop keeps the nearest hit that
			// carries a JigsawPuzzlePiece and ignores other colliders.
			RaycastHit[] hits = Physics.RaycastAll(r);
			foreach(var h in hits)
			{
				if(h.distance > targetDistance)
					continue;
				
				JigsawPuzzlePiece piece = h.collider.GetComponent<JigsawPuzzlePiece>();
				if(piece == null)
					continue;
				
				target = piece;
				targetDistance = h.distance;
			}
			
			return target;
		}
		
		private void CheckSnapping(JigsawPuzzlePiece piece)
		{	
			// The first snapped piece is passed first and the dropped piece second; later snapped
			// pieces are combined with the dropped piece passed first.
			List<JigsawPuzzlePiece> snapped = _currentPuzzle.PiecesToSnap(piece);
			for(int i = 0; i < snapped.Count; ++i)
			{
				if(i == 0)
					_currentPuzzle.Combine(snapped[0], piece);
				else
					_currentPuzzle.Combine(piece, snapped[i]);
			}
				
			// Each drop that completes the puzzle records it as solved and recenters it.
			if(_currentPuzzle.IsSolved())
			{
				SetPuzzleSolved(_currentPuzzleComponent, true);
			}
		}
		#endregion
	}
}
