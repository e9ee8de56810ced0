/*
 * Holds a cutscene speech's sound and its subtitle text. GetSpeeches parses that text into new
 * entries on every call, kept in their written order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Plays a cutscene's speech in time with the sequence and shows its subtitles.
    public class CutsceneSpeechAction : SeqAction
    {
        public string SoundId { get; set; }

        public bool UseSyncronizeOffset { get; set; }

        // The subtitles, "<text id> <start> <stop>" each, separated by ';': "txt_a 0 2.5; txt_b 2.5 4".
        public string Speeches { get; set; }

        public IEnumerable<CutsceneSpeechEntry> GetSpeeches()
        {
            var entries = new List<CutsceneSpeechEntry>();
            // A null Speeches gives no entries, and empty pieces, such as the one after a trailing
            // ';', are skipped.
            foreach (var entry in (Speeches ?? string.Empty).Split(';').Select(e => e.Trim()).Where(e => e.Length > 0))
            {
                var parts = entry.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                float start;
                float stop;
                // An entry needs exactly three words, and its numbers are read with the invariant
                // culture, so "2.5" parses and "2,5" does not. A bad entry such as "txt_a 0" is
                // logged with the action's Id and left out, while the rest are kept.
                if (parts.Length != 3
                    || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out start)
                    || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out stop))
                {
                    Logger.Log("Cutscene speech " + Id + " has an unreadable entry '" + entry + "'");
                    continue;
                }
                entries.Add(new CutsceneSpeechEntry(new AssetRef<ISpokenTextComponent>(parts[0]), start, stop));
            }
            return entries;
        }
    }
}
