/*
 * Questlog menu that lists every questlog entry component in the asset pool, sorted by OrderId,
 * through a ListProvider that fills QuestlogEntryWidget rows. Initialize resolves its services,
 * registers the view as IQuestlogView, builds the list, then subscribes to game-start messages and
 * a per-frame update. The full list is rebuilt on game start and on localization, while
 * UpdateEntry refreshes a single row and, for active entries, shows a popup. While the menu is
 * shown, game time is paused under the Menu cause and resumed after hiding.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	using System.Collections.Generic;
	using System.Linq;

	using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
	using GalsaNia.GameCoreLib;
	using GalsaNia.GameCoreLib.Assets;
	using GalsaNia.GameCoreLib.Assets.Components;
	using GalsaNia.GameCoreLib.Messages;
	using GalsaNia.GameCoreLib.Views;

	using UnityEngine;
	using UnityEngine.UI;

	public class QuestlogViewModel : InputLayerViewModel, IQuestlogView
	{
		public Button CloseButton;
		public ScrollRect ScrollRect;
		public Button ButtonUp;
		public Button ButtonDown;

		public ListConfig ListConfig;
		private ListProvider<IQuestlogEntryComponent, QuestlogEntryWidget> _questListProvider;
		private AssetPool _assetPool;
		private ITimeScaleManager _timeScaleManager;
		private IMenuStateMachine _menuStateMachine;

		/// <summary>
		/// True when at least one listed entry is Active; it reads the list provider, which exists
		/// only after Initialize.
		/// </summary>
		public bool AnyEntriesActive => _questListProvider.Any(quest => quest.Active);

		public override void Initialize(IUserInterfaceManager interfaceManager)
		{
			_assetPool = ServiceLocator.GetService<AssetPool>();
			_timeScaleManager = ServiceLocator.GetService<ITimeScaleManager>();
			_menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();

			base.Initialize(interfaceManager);

			ServiceLocator.Instance.RegisterInstance<IQuestlogView>(this);

			_questListProvider = new ListProvider<IQuestlogEntryComponent, QuestlogEntryWidget>(
					this.ListConfig,
					UpdateQuestlogEntryWidget,
					InitQuestlogEntryWidget);
			UpdateAllEntries();

			this._bus.Subscribe<GameStartingMessage>(this.OnGameStarting);
			ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(UpdateQuestlogViewModel, UpdateType.Update);
		}

		private void InitQuestlogEntryWidget(QuestlogEntryWidget widget)
		{
			widget.UpdateWidget();
		}

		private void UpdateQuestlogEntryWidget(QuestlogEntryWidget widget, IQuestlogEntryComponent data)
		{
			widget.Entry = data;
			widget.UpdateWidget();
		}

		private void UpdateQuestlogViewModel(float deltaTime)
		{
			// Does nothing until the input layer exists and is active, so scrolling and arrow
			// visibility update only while this menu holds input.
			if (this.InputLayer == null || !this.InputLayer.Active)
			{
				return;
			}

			// Scrollable range: content 800 high in a viewport 600 high gives 200, so the arrows
			// show; content that fits gives 0 or less and hides them.
			float maxScrollHeight = this.ScrollRect.content.rect.height - this.ScrollRect.viewport.rect.height;
			this.ButtonUp.gameObject.SetActive(maxScrollHeight > 0.0f);
			this.ButtonDown.gameObject.SetActive(maxScrollHeight > 0.0f);

			// The axis is scaled by frame time and the position clamped to 0..1, so an axis value
			// of 1 crosses the whole list in about one second whatever its length.
			float scrollDelta = deltaTime * this.InputLayer.GetAxis(InputAxis.ScrollQuestlogVertical);
			this.ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(this.ScrollRect.verticalNormalizedPosition + scrollDelta);
		}

		private void OnGameStarting(GameStartingMessage obj)
		{
			this.UpdateAllEntries();
		}

		protected override bool OnAction(InputAction action, InputState state, bool handled)
		{
			// The base handler runs first and its result is ORed in, so only Down presses it left
			// unhandled reach the switch.
			handled |= base.OnAction(action, state, handled);

			if (state == InputState.Down && !handled)
			{
				switch (action)
				{
					case InputAction.UICancel:
						// Cancel leaves the questlog through the state machine's "Back"
						// transition.
						_menuStateMachine.StartTransition("Back");
						handled = true;
						break;
					default:
						Debug.LogWarning("action " + action + " not implemented");
						break;
				}
			}
			return handled;
		}

		protected override void RegisterActions()
		{
			base.RegisterActions();

			this.InputLayer.RegisterAction(InputAction.UICancel, this.OnAction, this.CloseButton);
			this.InputLayer.AddFooterElement(InputAction.UICancel, "ui_close", "Close");
		}

		protected override void LocalizeContent()
		{
			base.LocalizeContent();
			this.CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_close", "Close");

			this.UpdateAllEntries();
		}

		public override void OnShowStarted()
		{
			// Pauses before the base show logic; OnHideFinished resumes after the base hide logic,
			// so each pause under PauseCause.Menu is paired with one resume.
			this._timeScaleManager.Pause(PauseCause.Menu);
			ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.Questlog);
			base.OnShowStarted();
		}

		public override void OnHideFinished()
		{
			base.OnHideFinished();
			ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.None);
			this._timeScaleManager.Resume(PauseCause.Menu);
		}

		public void UpdateEntry(IQuestlogEntryComponent entry)
		{
			this._questListProvider.UpdateSingleData(entry);
			// Inactive entries are refreshed silently; active ones also show the questlog popup
			// for 5 seconds.
			if (entry.Active)
			{
				ServiceLocator.GetService<IIngamePopupView>()
					.ShowIngamePopup(IngamePopupType.QuestlogUpdated, 5.0f);
			}
		}

		public void UpdateAllEntries()
		{
			var questlogEntries = new List<IQuestlogEntryComponent>(
				this._assetPool.GetComponents<IQuestlogEntryComponent>());
			// Ascending by OrderId; List.Sort is unstable, so entries with equal OrderId have no
			// fixed order.
			questlogEntries.Sort((a, b) => a.OrderId.CompareTo(b.OrderId));
			this._questListProvider.UpdateData(questlogEntries);
		}
	}
}
