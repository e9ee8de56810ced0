/*
 * Lists every game-snapshot provider found in the asset pool as a selectable debug option that
 * starts the game from that snapshot. If the asset pool service is not yet available, the mode
 * offers a single "load" entry instead. That entry asks the mode to rebuild its options.
 */
using Assets.Code.Scripts.DebugView;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Scripts.DebugView.DebugModes
{
	public class SnapshoutDebugMode : AbstractOptionsDebugMode
	{
		public SnapshoutDebugMode()
		{	
		}
		public override string Description
		{
			get
			{
				return "Allows you to start the game at a certain point";
			}
		}

		public override string Name
		{
			get
			{
				return "Snapshot";
			}
		}

		/// <summary>
		/// DebugView sorts its modes by ascending Priority, so 0 places this mode ahead of modes
		/// with higher values.
		/// </summary>
		public override int Priority
		{
			get
			{
				return 0;
			}
		}

		protected override void FillOptions(OptionsCollection options)
		{
			var assetPool = GalsaNia.GameCoreLib.ServiceLocator.GetService<AssetPool>();
			if (assetPool != null)
			{
				var allBoards = GalsaNia.GameCoreLib.ServiceLocator.GetService<AssetPool>().GetComponents<IGameSnapshotProviderComponent>().ToList();
				foreach (var comp in allBoards)
				{
					// Copies the loop variable so each lambda captures its own component under
					// every C# language version's foreach capture rules.
					var comp_local = comp;
					options.AddOption(comp.Owner.Id, ()=> StartGame(comp_local));
				}
			}
			else
			{
				// Fallback when the pool was missing at fill time: choosing "load" retries
				// building the list.
				options.AddOption("load", ()=>RebuildOptions());
			}
		}

		private void StartGame(IGameSnapshotProviderComponent comp)
		{
			GalsaNia.GameCoreLib.ServiceLocator.GetService<IGameControl>().StartGame(comp);
		}
	}
}
