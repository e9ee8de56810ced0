/*
 * Connects the platform toolkit to the game. Initialize builds the settings and the toolkit on the
 * main thread, waits for that to finish, and then registers a per-frame toolkit update. Toolkit
 * callbacks are forwarded as message-bus messages or written to the log. Toolkit notifications
 * become in-game Notification entries with up to four buttons, tracked per channel so they can be
 * removed again. Once all assets are loaded, achievement asset ids are mapped to PS4 or Xbox One
 * indices in the settings, and unlocked achievements are passed on to the toolkit statistics.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.PlatformToolkit;
using GalsaNia.PlatformToolkit.Notifications;
using GalsaNia.PlatformToolkit.Storage;
using GalsaNia.PlatformToolkit.User;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
	public class PlatformManager : IPlatformManager, IPlatformControl, IInitializable
	{
		private AbstractPlatformToolkit _toolkit;
		private readonly IJobSystem _jobSystem;
		private readonly INotificationManager _notificationManager;
		private readonly IMessageBus _messageBus;
		private readonly IUpdateProvider _updateProvider;
		private readonly IGameControl _control;
		/// <summary>
		/// Holds the entry last shown on each channel; it is the one RemoveNotification takes off
		/// the notification manager.
		/// </summary>
		private readonly Dictionary<NotificationChannel, Notification> _activeNotifications = new Dictionary<NotificationChannel, Notification>();
		private PlatformSettings _settings;
		
		public PlatformManager(IJobSystem jobSystem, IUpdateProvider updateProvider, INotificationManager notificationManager, IMessageBus messageBus, IGameControl control)
		{
			_jobSystem = jobSystem;
			_notificationManager = notificationManager;
			_messageBus = messageBus;
			_updateProvider = updateProvider;
			_control = control;

			_messageBus.Subscribe<AllAssetsLoadedMessage>(OnAllAssetsLoaded);
			_messageBus.Subscribe<AchievementUnlockedMessage>(OnAchievementUnlocked);
		}

		public bool IsInitialized { get; private set; }
		public bool MayInitialize { get { return true; } }

		/// <summary>
		/// These members return false or null until Initialize has built the toolkit.
		/// </summary>
		public bool HasSelectedController
		{
			get { return _toolkit != null && _toolkit.Input.HasSelectedController; }
		}
		
		public AbstractStorageModule Storage { get { return _toolkit != null ? _toolkit.Storage : null; } }

		public AbstractUserManager User
		{
			get { return _toolkit != null ? _toolkit.User : null; }
		}
		
		public GalsaNia.PlatformToolkit.Statistics.AbstractStatisticsManager Statistics
		{
			get { return _toolkit != null ? _toolkit.Statistics : null; }
		}
		

		public void Initialize()
		{
			// Waiting on the returned handle makes sure _settings and _toolkit are set before the
			// update is registered and IsInitialized becomes true.
			_jobSystem.RunInMainThread(() =>
			{
				Debug.Log("Initializing Platform Manager");
				_settings = BuildPlatformSettings();
				_toolkit = PlatformToolkitFactory.BuildToolkit(this, _settings);
			}).WaitOne();

			_updateProvider.RegisterUpdate(Update);
			IsInitialized = true;
		}

		private void Update( float deltaT )
		{
			if ( _toolkit != null ) _toolkit.Update();
		}

		private void OnAllAssetsLoaded(AllAssetsLoadedMessage msg)
		{
			// Fills the mapping created by BuildPlatformSettings, so Initialize must have run
			// first. Only indices above zero are added, and Dictionary.Add throws if an asset id
			// is added twice.
			var all = ServiceLocator.GetService<AssetPool>().GetComponents<GalsaNia.GameCoreLib.Assets.Components.IAchievementComponent>();
			foreach (var a in all)
			{
				if (GameRoot.Platform == RuntimePlatform.PS4 && a.Ps4Index > 0)
				{
					_settings.AchievementMapping.Add(a.GetAssetId(), a.Ps4Index.ToString());
				}
				if (GameRoot.Platform == RuntimePlatform.XboxOne && a.XBoxOneIndex > 0)
				{
					_settings.AchievementMapping.Add(a.GetAssetId(), a.XBoxOneIndex.ToString());
				}
			}

            _toolkit.User.SetRichPresence("menu");
		}

		private void OnAchievementUnlocked(AchievementUnlockedMessage msg)
		{
			_toolkit.Statistics.UnlockAchievement(msg.Content.GetAssetId());
		}

		private PlatformSettings BuildPlatformSettings()
		{
		    // StorageMaxFileSize is 3 * 1024 * 1024 = 3,145,728 bytes. "ksa" is both essential and
		    // exempt from quota, while "cfg" is only essential.
		    var settings = new PlatformSettings
		    {
		        GameLongName = "Black Mirror",
		        GameShortName = "bm",
		        ApplicationId = GetApplicationIdForCurrentPlatform(),
		        AchievementMapping = GetAchievementMapping(),
		        StorageMaxFileSize = 3 * 1024 * 1024,
                UseDrm = false,
				EssentialStorageExtensions = new[]{"cfg", "ksa"},
				IgnoreQuotaStorageExtensions = new []{"ksa" }
		    };

			return settings;
		}

	    private string GetApplicationIdForCurrentPlatform()
	    {
            // Console platforms get no application id.
            if (UnityEngine.Application.isConsolePlatform) return null;
            return "YOUR_APPLICATION_ID";
	    }

		private Dictionary<string, string> GetAchievementMapping()
		{
			return new Dictionary<string, string>();
		}

		public void Log(string msg)
		{
			Debug.Log("[kAPT] " + msg);
		}
		

		public void ToolkitInitialized()
		{
			Log("Toolkit Initialized");
			_messageBus.Publish(new PlatformToolkitInitializedMessage(this));
		}

		public void ToolkitDataUpdated()
		{
			Log("Data updated");
			_messageBus.Publish(new PlatformToolkitDataUpdatedMessage(this));
		}

		/// <summary>
		/// Builds the key from the lower-cased enum name, for example a value named Abc gives
		/// "notification_abc".
		/// </summary>
		private string GetLocaKey(NotificationOptions option)
		{
			return "notification_" + option.ToString().ToLower();
		}

		private string GetLocaKey(NotificationType type)
		{
			return "notification_" + type.ToString().ToLower();
		}

		public void ShowNotification(NotificationChannel channel, GalsaNia.PlatformToolkit.Notifications.Notification notification)
		{
			var stack = new List<NotificationResult>();

			// i offsets from GameMenuButtonA, so options map to consecutive buttons. The check
			// after adding stops once i reaches 4, which keeps at most four options.
			int i = 0;
			foreach (NotificationOptions option in notification.Options)
			{	
				// A per-iteration copy, so each handler selects its own option.
				var localOption = option;
				var res = new NotificationResult((InputAction)(InputActions.GameMenuButtonA + i++), GetLocaKey(option), null, (action, state, handled) =>
				{
					// Acts only on release (Deactivated). If the input was already handled, it is
					// consumed without selecting an option.
					if (state != InputState.Deactivated)
						return false;

					if (handled)
						return true;

					Log("Selected option: " + localOption);
					notification.SelectOption(localOption);
					return true;
				});

				stack.Add(res);

				if (i > 3)
				{
					break;
				}
			}

			var notify = new Notification(0, stack, GetLocaKey(notification.Type), GetLocaKey(notification.Type), string.Empty, null);
			// The flag lets ResetGame keep toolkit notifications while it clears the rest.
			notify.IsToolkitNotification = true;
            _activeNotifications[channel] = notify;
			_notificationManager.AddNotification(notify);
			
			Log("Show Notification " + notification.Type);
		}

		public void RemoveNotification(NotificationChannel channel, GalsaNia.PlatformToolkit.Notifications.Notification notification)
		{
			// Does nothing for a channel with no tracked entry, but still logs.
			if (_activeNotifications.ContainsKey(channel))
			{
				_notificationManager.RemoveNotification(_activeNotifications[channel]);
				_activeNotifications.Remove(channel);
			}
			Log("Remove Notification " + notification.Type);
		}


		public void ResetGame()
		{
			Log("Reset Game");

            // Stops a running game, or else starts the menu "Reset" transition. In both cases only
            // non-toolkit notifications are then removed.
            if (_control.IsGameRunning)
                _control.StopGame();
            else
                ServiceLocator.GetService<IMenuStateMachine>().StartTransition("Reset");

            ServiceLocator.GetService<INotificationManager>().RemoveAllNotifications(n=>!n.IsToolkitNotification);
		}

		/// <summary>
		/// The suspend, constrain and resume callbacks only log.
		/// </summary>
		public void Suspending()
		{
			Log("Suspending");
		}

        public void SuspensionResumed()
        {
            Log("Resumed");
        }

		public void Constraining()
		{
			Log("Constraining");
			
		}
		

		public void ConstrainedResumed()
		{
			Log("Resumed");
		}


		/// <summary>
		/// Only logs the index; controller state is read through HasSelectedController.
		/// </summary>
		public void ControllerSelected(int SelectedControllerIndex)
		{
			Log("Controller selected " + SelectedControllerIndex);
		}
	}
}
