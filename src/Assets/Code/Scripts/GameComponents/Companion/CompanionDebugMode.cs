/*
 * Debug view page that shows the AI state of every companion reported by the ICompanionControl
 * service. For each companion it draws the asset id, then each module with its current rating,
 * coloured by whether the module is active, followed by that module's own debug lines. It draws
 * through GUILayout, so PrintContent has to run during Unity's immediate-mode GUI pass. Nothing is
 * drawn when the service cannot be found.
 */
using System.Linq;
using Assets.Code.Scripts.DebugView;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion
{

    public class CompanionDebugMode : AbstractDebugMode
    {

        public override string Description { get { return "Prints A.I. state of the current companion(s)"; } }

        public override string Name { get { return "Companion"; } }

        public override int Priority { get { return 200; } }

        public override bool BlockInput { get { return false; } }

        public override void PrintContent()
        {
            var companionCtrl = ServiceLocator.GetService<ICompanionControl>();
            if (companionCtrl != null)
            {
                // The sequence is enumerated twice, once for the count and once for the loop
                // below.
                if (companionCtrl.CurrentCompanions.Count() > 0)
                {
                    foreach(var companion in companionCtrl.CurrentCompanions)
                    {
                        GUILayout.Label(companion.Identifier.AssetId, CreateFontStyle(14, FontStyle.Bold, FontColor.Yellow, TextAnchor.MiddleLeft));
                        foreach (var module in companion.Modules)
                        {
                            // Rating is evaluated here on every draw, with two decimals; green
                            // marks the active module and orange an inactive one.
                            GUILayout.Label(module.GetType().Name + "(" + module.Rating.ToString("0.00") + ")", CreateFontStyle(12, FontStyle.Normal, module.IsActive ? FontColor.Green : FontColor.Orange, TextAnchor.MiddleLeft));
                            foreach(var line in module.DebugInfo)
                            {
                                GUILayout.Label("  " + line, CreateFontStyle(10, FontStyle.Normal, FontColor.Gray, TextAnchor.MiddleLeft));
                            }
                        }
                    }
                }
                else
                {
                    GUILayout.Label("no companions  ;( ...");
                }
            }
        }

    }

}
