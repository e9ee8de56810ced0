/*
 * Queues modal notifications and shows only the one with the lowest Priority through a single
 * "Notification" view model, and shows nothing while any block cause is present. Construction
 * starts blocked by Initialization, and a coroutine waits until an IInputFooter service and the
 * view model exist before it creates the input layer and allows display. The game-root message
 * later lifts that block. Every change to the list or to the block state runs
 * UpdateCurrentNotification, which pauses time and pushes the input layer when a notification
 * first appears and undoes both when none is left. Each frame the shown notification is updated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
	[InstantiateOnLoad]
	public class NotificationManager : INotificationManager
	{
		private readonly List<Notification> _notifications = new List<Notification>();
		private IInputLayer _inputLayer;
		private bool _initialized;
		private IInputManager _inputManager;
		private ITimeScaleManager _timeScaleManager;
		private Notification _currentNotification;
		/// <summary>
		/// Blocked is true exactly while this set is non-empty; a cause added twice is stored once,
		/// so one removal clears it.
		/// </summary>
		private readonly HashSet<BlockCause> _blockCauses = new HashSet<BlockCause>();
		private NotificationViewModel _notificationViewModel;
		private bool _blocked;

		public NotificationManager(IUpdateProvider updateProvider, IInputManager inputManager, ICoroutineRoot coroutines, ITimeScaleManager timeScaleManager)
		{
			AddBlockCause(BlockCause.Initialization);
			_inputManager = inputManager;
			_timeScaleManager = timeScaleManager;
			coroutines.RunAsync(InitAsync());

			updateProvider.RegisterUpdate(Update);

			ServiceLocator.GetService<IMessageBus>().Subscribe<GameRootInitializedMessage>(OnGameRootInitialized);
			ServiceLocator.GetService<IMessageBus>().Subscribe<InteractionBlockChangedMessage>(OnInteractionBlockChanged);
		}

		/// <summary>
		/// Changes only through AddBlockCause and RemoveBlockCause, and the setter reruns the
		/// selection only when the value actually flips.
		/// </summary>
		public bool Blocked
		{
			get { return _blocked; }
			private set
			{
				if (_blocked != value)
				{
					_blocked = value;
					UpdateCurrentNotification();
				}
			}
		}

		private void OnGameRootInitialized(GameRootInitializedMessage obj)
		{
			RemoveBlockCause(BlockCause.Initialization);
		}

		private void OnInteractionBlockChanged(InteractionBlockChangedMessage obj)
		{
			// The ContextChange cause tracks whether interaction is currently allowed, so a
			// blocked context hides the notification until interaction is allowed again.
			if (obj.MayInteract(BlockOperations.Interaction))
				RemoveBlockCause(BlockCause.ContextChange);
			else
				AddBlockCause(BlockCause.ContextChange);
		}

		public void AddBlockCause(BlockCause cause)
		{
			_blockCauses.Add(cause);
			Blocked = _blockCauses.Any();
		}

		public void RemoveBlockCause(BlockCause cause)
		{
			_blockCauses.Remove(cause);
			Blocked = _blockCauses.Any();
		}

		/// <summary>
		/// The notification is queued even before initialization; the warning only means display
		/// waits until InitAsync ends with its own UpdateCurrentNotification call.
		/// </summary>
		public void AddNotification(Notification notification)
		{
			_notifications.Add(notification);

			if (!_initialized)
			{
				Debug.LogWarning("NotificationManager not initialized");
				return;
			}
			UpdateCurrentNotification();
		}

		public void RemoveNotification(Notification notification)
		{
			_notifications.Remove(notification);

			if (!_initialized)
			{
				Debug.LogWarning("NotificationManager not initialized");
				return;
			}
			UpdateCurrentNotification();
		}

		private void EnableNotificationViewModel()
		{
			_timeScaleManager.Pause(PauseCause.Notification);
			_inputLayer.Push();
			_notificationViewModel.gameObject.SetActive(true);
		}

		private void DisableNotificationViewModel()
		{
			_notificationViewModel.ClearButtons();
			_notificationViewModel.Description = string.Empty;
			_inputLayer.Pop();
			_notificationViewModel.gameObject.SetActive(false);
			_timeScaleManager.Resume(PauseCause.Notification);
		}

		private void UpdateCurrentNotification()
		{
			// Hidden notifications stay in the list, so clearing the last block cause shows the
			// best one again.
			if (_notifications.Count == 0 || _blocked)
			{
				if (_currentNotification != null)
				{
					_currentNotification.OnDisable(_inputLayer);
					_currentNotification = null;
					DisableNotificationViewModel();
				}
				return;
			}

			// Ascending sort puts the lowest Priority first: with priorities 5 and 0 queued, the 0
			// is shown. List.Sort is not stable, so the order of equal priorities is not fixed.
			_notifications.Sort((n1,n2)=>n1.Priority.CompareTo(n2.Priority));

			// Enable runs only when moving from nothing shown, so pause and input push happen once
			// per showing streak and match the single Disable above.
			if (_currentNotification == null)
			{
				EnableNotificationViewModel();
			}

			// Buttons and text are set only when the top entry changes, and the old notification
			// gets OnDisable before the new one gets OnEnable on the same layer.
			if (_currentNotification != _notifications[0])
			{
				if (_currentNotification != null)
				{
					_currentNotification.OnDisable(_inputLayer);
				}
				
				_currentNotification = _notifications[0];
				_currentNotification.OnEnable(_inputLayer);

				_notificationViewModel.SetButtons(_currentNotification.NotificationResults);
				_notificationViewModel.Description = _currentNotification.GetText();
			}
		}

		/// <summary>
		/// Polls once per frame until both dependencies exist; only then can the view model and
		/// input layer be used.
		/// </summary>
		private IEnumerator InitAsync()
		{
			while (ServiceLocator.GetService<IInputFooter>() == null)
				yield return null;

			while ((ViewModel.Find("Notification") as NotificationViewModel) == null)
				yield return null;
			
			_inputLayer = new InputLayer("NotificationManager", InputLayerGroup.Notification, false, _inputManager, ServiceLocator.GetService<IInputFooter>());
			_notificationViewModel = ViewModel.Find("Notification") as NotificationViewModel;
			_initialized = true;
			UpdateCurrentNotification();
        }

		void Update(float deltaTime)
		{
			if (_currentNotification != null)
				_currentNotification.Update();

			// Dynamic text is read again every frame; static text is set once when the
			// notification becomes current.
			if (_currentNotification != null && _currentNotification.UseDynamicText)
			{
				_notificationViewModel.Description = _currentNotification.GetText();
			}
		}

		public void RemoveAllNotifications(Func<Notification, bool> where)
		{
			// Iterates a snapshot because RemoveNotification changes the list, and each removal
			// reruns the selection.
			foreach (var notification in _notifications.ToArray())
			{
				if (where(notification))
					RemoveNotification(notification);
			}
		}
	}

	/// <summary>
	/// Pairs one footer button entry with the input action it shows and the handler that runs when
	/// that action fires.
	/// </summary>
	public class NotificationResult
	{
		public FooterElement FooterElement;
		public InputAction Action;
		public InputActionHandler Handler;

		public NotificationResult(InputAction action, string locaKey, string defaultText, InputActionHandler handler)
		{
			FooterElement = new FooterElement(action, locaKey, defaultText);
			Action = action;
			Handler = handler;
		}
	}
}
