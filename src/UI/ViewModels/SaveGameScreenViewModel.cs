/*
 * Save-game screen built on the shared load/save screen. It lists only manual saves, newest first,
 * and pins an extra "new savegame" widget above them. Submitting on that widget creates a
 * savegame, while submitting on any other opens a confirmation notification before overwriting it.
 * The new-save widget is hidden while the menu is in or entering the saving state, or when the
 * manager reports that no new savegame can be created, and deleting it is ignored.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	using System.Collections.Generic;
	using System.Linq;

	using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;

	using GalsaNia.Audio;
	using GalsaNia.GameCoreLib;
	using GalsaNia.GameCoreLib.Messages;

	using UnityEngine;
	using UnityEngine.UI;

	public class SaveGameScreenViewModel : LoadSaveGameScreenViewModel
	{
		public Button SaveGameButton;
		/// <summary>
		/// Created on the first UpdateSavegames call; LocalizeContent and OnHideFinished
		/// dereference it, so they depend on that call having run.
		/// </summary>
		private SavegameWidget _newSavegame;
		private Notification _confirmOverwriteSavegameNotification;

		private void SaveGame()
		{
			SavegameManager.CreateSavegame();
		}

		protected override void UseSavegame(SavegameWidget savegame)
		{
			// A reference comparison identifies the extra widget; a null selection falls through
			// to OverwriteGame, which returns without doing anything.
			if (savegame == this._newSavegame)
			{
				this.SaveGame();
			}
			else
			{
				this.OverwriteGame();
			}
		}

		protected override bool OnAction(InputAction action, InputState state, bool handled)
		{
			handled |= base.OnAction(action, state, handled);

			if (state == InputState.Down && !handled && action == InputAction.UISubmit)
			{
				this.PlayUISound(UISoundType.ClickDefault);
				this.UseSavegame(this._selectedSavegame);
				handled = true;
			}

			return handled;
		}

		protected override void UpdateSavegames()
		{
			var savegames = this.SavegameManager.Entries.ToList();
			savegames.RemoveAll(entry => entry.IsAutosave);
			// Comparing b to a sorts descending, so the most recently modified save comes first.
			savegames.Sort((a, b) => b.LastModification.CompareTo(a.LastModification));

			this._savegameListProvider.UpdateData(savegames);

			if (this._newSavegame == null)
			{
				// Built from the list's prefab but kept apart from the provider's data;
				// SetAsFirstSibling on every refresh keeps it above the rebuilt rows.
				this._newSavegame = Instantiate(this.ListConfig.Prefab).GetComponent<SavegameWidget>();
				this._newSavegame.transform.SetParent(this.ListConfig.LayoutGroup.transform, false);
				this.InitSavegameWidget(this._newSavegame);
			}

			this._newSavegame.transform.SetAsFirstSibling();

			// Checks both the next and the current state so the widget is already hidden during
			// the transition into saving.
			bool savingStateIsCurrent = this._menuStateMachine.NextStateId == "IngameMenu.SaveGame.Saving" || this._menuStateMachine.CurrentStateId == "IngameMenu.SaveGame.Saving";
			this._newSavegame.gameObject.SetActive(this.SavegameManager.CanCreateNewSavegame && !savingStateIsCurrent);
		}

		public override void OnHideFinished()
		{
			base.OnHideFinished();
			// After hiding, only CanCreateNewSavegame decides visibility, without the saving-state
			// check.
			this._newSavegame.gameObject.SetActive(this.SavegameManager.CanCreateNewSavegame);
		}

		protected override void DeleteGame()
		{
			if (this._selectedSavegame == this._newSavegame)
			{
				return;
			}
			base.DeleteGame();
		}

		protected override void RegisterActions()
		{
			base.RegisterActions();
			this.InputLayer.RegisterAction(InputAction.UISubmit, this.OnAction, this.SaveGameButton);
			this.InputLayer.AddFooterElement(InputAction.UISubmit, "ui_savegame_savegame", "Save Game");
		}

		private void OverwriteGame()
		{
			if (this._selectedSavegame == null)
			{
				return;
			}

			// Both choices route to the same handler, which branches on the action pressed.
			this._confirmOverwriteSavegameNotification = new Notification(
				50,
				new List<NotificationResult>
				{
					new NotificationResult(InputAction.UICancel, "ui_cancel", "Cancel", this.OverwriteSavegameHandler),
					new NotificationResult(InputAction.UISubmit, "ui_confirm", "Confirm", this.OverwriteSavegameHandler)
				},
				"notification_overwritesavegame_description",
				"Do you really want to overwrite this savegame:",
				"\n" + this._selectedSavegame.Title + "\n" + this._selectedSavegame.Date + "\n" + this._selectedSavegame.Played);

			Notifications.AddNotification(_confirmOverwriteSavegameNotification);
		}

		private bool OverwriteSavegameHandler(InputAction action, InputState state, bool handled)
		{
			if (state == InputState.Down)
			{
				Debug.LogWarning("overwrite Savegame");
				if (action == InputAction.UISubmit)
				{
					PlayUISound(UISoundType.ClickConfirm);
					SavegameManager.OverwriteSavegame(_selectedSavegame.Item);
					handled = true;
				}
				else if (action == InputAction.UICancel)
				{
					PlayUISound(UISoundType.ClickAbort);
					Debug.Log("Canceled");
					handled = true;
				}
				else
				{
					throw new System.NotImplementedException();
				}

				// close notification
				Notifications.RemoveNotification(_confirmOverwriteSavegameNotification);
			}
			return handled;
		}

		protected override void LocalizeContent()
		{
			base.LocalizeContent();
			this.transform.Find("Title").GetComponent<Text>().text = Localize("ui_savegame_title", "Save Game");
			this._newSavegame.Title = Localize("ui_savegame_newsavegame", "New Savegame");
			this.SaveGameButton.GetComponentInChildren<Text>(true).text = Localize("ui_savegame_savegame", "Save Game");
		}
	}
}
