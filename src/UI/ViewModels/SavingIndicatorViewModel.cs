/*
 * Saving indicator whose label is localized to "Saving". It replaces the default input layer with
 * one named "SavingIndicator", in group BlockAllExceptNotification and using
 * PassInputType.KeepAllInput. It registers no actions of its own.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
	using GalsaNia.GameCoreLib;

	using UnityEngine;
	using UnityEngine.UI;

	public class SavingIndicatorViewModel : InputLayerViewModel
	{
		protected override void LocalizeContent()
		{
			base.LocalizeContent();
			this.GetComponentInChildren<Text>(true).text = Localize("ui_savegame_saving", "Saving");
		}

		protected override void CreateInputLayer()
		{
			this.InputLayer = new InputLayer(
				"SavingIndicator",
				InputLayerGroup.BlockAllExceptNotification,
				false,
				ServiceLocator.GetService<IInputManager>(),
				ServiceLocator.GetService<IInputFooter>(),
				PassInputType.KeepAllInput);
		}
	}
}
