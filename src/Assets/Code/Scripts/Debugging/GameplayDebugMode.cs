/*
 * Debug page that lists the recorder's gameplay records as left-aligned buttons in the order the
 * recorder yields them, and restarts the game from a record when its button is clicked.
 */
using Assets.Code.Scripts.DebugView;

using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging
{
    public class GameplayDebugMode : AbstractDebugMode
    {
        public override string Description
        {
            get { return "Gameplay Log"; }
        }

        public override string Name
        {
            get { return "Gameplay Log"; }
        }

        public override int Priority
        {
            get { return 5; }
        }

        public override void PrintContent()
        {
            // The recorder is looked up on every draw, and if none is registered the page stays
            // empty.
            IGameplayRecorder recorder = ServiceLocator.GetService<IGameplayRecorder>();
            if (recorder != null)
            {
                foreach (IGameplayRecord record in recorder.Records)
                {
                    // GUILayout.Button returns true only for the event of the click, so RevertTo
                    // runs once per click.
                    if (GUILayout.Button(record.Message, CreateFontStyle(12, FontStyle.Normal, FontColor.Normal, TextAnchor.MiddleLeft)))
                    {
                        recorder.RevertTo(record);
                    }
                }
            }
        }
    }
}
