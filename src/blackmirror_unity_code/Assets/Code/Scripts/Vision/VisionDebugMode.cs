/*
 * Debug panel that prints the vision system's state as GUILayout labels: the current vision, the
 * hotspot index and intensity, the four per-frame debug values, every interactable representation,
 * and each hotspot's enabled flag. It prints nothing when the registered vision system is not a
 * UnityVisionSystem.
 */
using Assets.Code.Scripts.DebugView;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using IPlayerControl = GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.IPlayerControl;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision
{
    public class VisionDebugMode : AbstractDebugMode
    {
		public override string Name { get { return "Vision"; } }
		public override string Description { get { return "Vision Debug Information"; } }
		public override int Priority { get { return 500; } }
		public override bool BlockInput { get { return false; } }

		public override void PrintContent()
		{
			var vis = ServiceLocator.GetService<IVisionSystem>() as UnityVisionSystem;

			if (vis != null)
			{
				// vision dbg properties
				GUILayout.Label("Current Vision: " + (vis.CurrentVision != null ? vis.CurrentVision.GetAssetId() : "none"));
				GUILayout.Label("Activation Index: " + vis.CurrentHotspot);
				GUILayout.Label("Activation Intensity: " + vis.CurrentIntensity);
				GUILayout.Label(" -- ");
				// These values come from the last enabled-vision frame and are not cleared when
				// the vision stops.
				GUILayout.Label("Time: " + vis.Debug_Time);
				GUILayout.Label("Speed: " + vis.Debug_Speed);
				GUILayout.Label("Timeout: " + vis.Debug_Timeout);
				GUILayout.Label("GhostDistance: " + vis.Debug_MinGhostDistance);
				
				
				GUILayout.Label("--");
				GUILayout.Label("InteractableRepresentations:");

				// list of all visible interactives
				var repDefs = ServiceLocator.GetService<ISceneObjectMap>().GetInteractableRepresentations();
				foreach (var r in repDefs)
				{
					GUILayout.Label(r.AssetId);
				}
				GUILayout.Label("--");

				// current vision
				var vision = ServiceLocator.GetService<IVisionSystem>().CurrentVision;
				if (vision != null)
				{
					GUILayout.Label("CurrentVision: " + vision.Owner.Id + ": " + vision.Enabled);
					GUILayout.Label("Hotspots:");

					foreach (var hs in vision.Hotspots)
					{
						GUILayout.Label(hs.Component.Owner.Id + ": " + hs.Component.Enabled);
					}
				}
			}
		}
	}
}
