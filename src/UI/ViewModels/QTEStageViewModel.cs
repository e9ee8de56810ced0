/*
 * Shows quick-time-event widgets on screen and reports their results back to the QTE system.
 * ShowQTEStage picks a prefab by QTEType and instantiates it. AddWidget records the widget in a
 * stage-to-widget map, starts it and parents it under WidgetParent. FinishQTEStage removes the
 * widget through RemoveStageWidget and calls IQTESystem.FinishStage only when a widget was found,
 * so a repeated finish for the same stage is logged and ignored. The QTE input interaction is
 * pushed with the first widget and popped once the map is empty.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
	using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
	using GalsaNia.GameCoreLib;
	using GalsaNia.GameCoreLib.Assets.Components;
	using GalsaNia.GameCoreLib.GameComponents;
	using GalsaNia.GameCoreLib.Views;

	using UnityEngine;

	public class QTEStageViewModel : MonoBehaviour, IQTEStageView
	{
		private IIngameInputManager _ingameInput;
		public QTEButtonMashWidget ButtonMashPrefab;
		public QTESinglePressWidget SinglePressPrefab;
		public QTECircleWidget CirclePrefab;
		public QTEBalancingWidget BalancingPrefab;
		public QTEBalancingWidget PendulumPrefab;
		public RectTransform WidgetParent;
		/// <summary>
		/// Maps each running stage to its widget. Dictionary.Add in AddWidget throws if a stage is
		/// shown again while its widget is still registered.
		/// </summary>
		private readonly Dictionary<IQTEStageComponent, AbstractQTEWidget> _activeWidgets = new Dictionary<IQTEStageComponent, AbstractQTEWidget>();

		private void Start()
		{
			_ingameInput = ServiceLocator.GetService<IIngameInputManager>();
			ServiceLocator.Instance.RegisterInstance<IQTEStageView>(this);
		}

		public void ShowQTEStage(QTEType type, IQTEStageComponent stage)
		{
			switch (type)
			{
				case QTEType.ButtonMash:
					this.CreateButtonMashQTE(stage);
					break;
				case QTEType.SinglePress:
					this.CreateSinglePressQTE(stage, false);
					break;
				case QTEType.SinglePressHold:
					this.CreateSinglePressQTE(stage, true);
					break;
				case QTEType.Circle:
					this.CreateCircleQTE(stage);
					break;
				case QTEType.Balancing:
					this.CreateBalancingQTE(stage);
					break;
				case QTEType.Pendulum:
					this.CreatePendulumQTE(stage);
					break;
				default:
					// Any QTE type without a case here throws instead of showing nothing.
					throw new NotImplementedException();
			}
		}

		public void FinishQTEStage(IQTEStageComponent stage, QTEResult result)
		{
			if (this.RemoveStageWidget(stage))
			{
				ServiceLocator.GetService<IQTESystem>().FinishStage(stage.Owner.Id, result);
			}
		}

		private void AddWidget(IQTEStageComponent stage, AbstractQTEWidget widget)
		{
			this._activeWidgets.Add(stage, widget);
			widget.StartStage(stage);
			widget.transform.SetParent(this.WidgetParent, false);

			// Pushing only when inactive lets several concurrent stages share one push, which
			// RemoveStageWidget pops when the last widget leaves the map.
			if (!_ingameInput.QTEInteraction.Active)
			{
				_ingameInput.QTEInteraction.Push();
			}
		}

		private bool RemoveStageWidget(IQTEStageComponent stage)
		{
			if (this._activeWidgets.ContainsKey(stage))
			{
				AbstractQTEWidget widget = this._activeWidgets[stage];
				// The entry leaves the map before any delayed destroy, so the emptiness check
				// below already ignores a widget that is still fading out.
				this._activeWidgets.Remove(stage);
				// Widgets reporting SinglePress stay on screen for 0.25 seconds through a
				// coroutine before being cleared and destroyed; every other type is torn down
				// immediately.
				if (widget.Type == QTEType.SinglePress)
				{
					var coroutineRoot = ServiceLocator.GetService<ICoroutineRoot>();
					coroutineRoot.RunAsync(RemoveAfterTime(widget, 0.25f));
				}
				else
				{
					widget.ClearStage();
					GameObject.Destroy(widget.gameObject);
				}

				if (!this._activeWidgets.Any() && _ingameInput.QTEInteraction.Active)
				{
					_ingameInput.QTEInteraction.Pop();
				}

				return true;
			}
			else
			{
				Debug.LogWarning("Could not remove widget for stage " + stage.Owner.Id + " because no widget was found");
				return false;
			}
		}

		private IEnumerator RemoveAfterTime(AbstractQTEWidget widget, float time)
		{
			yield return new WaitForSeconds(time);
			widget.ClearStage();
			GameObject.Destroy(widget.gameObject);
		}

		private void CreateButtonMashQTE(IQTEStageComponent stage)
		{
			var widget = Instantiate(this.ButtonMashPrefab);
			this.AddWidget(stage, widget);
		}

		private void CreateSinglePressQTE(IQTEStageComponent stage, bool isLongPress)
		{
			var widget = Instantiate(this.SinglePressPrefab);
			// Set before AddWidget so the flag is already in place when StartStage runs.
			widget.IsLongPress = isLongPress;
			this.AddWidget(stage, widget);
		}

		private void CreateCircleQTE(IQTEStageComponent stage)
		{
			var widget = Instantiate(this.CirclePrefab);
			this.AddWidget(stage, widget);
		}

		private void CreateBalancingQTE(IQTEStageComponent stage)
		{
			var widget = Instantiate(this.BalancingPrefab);
			this.AddWidget(stage, widget);
		}

		private void CreatePendulumQTE(IQTEStageComponent stage)
		{
			var widget = Instantiate(this.PendulumPrefab);
			this.AddWidget(stage, widget);
		}
	}
}
