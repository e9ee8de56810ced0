/*
 * Keeps the game's integer and float statistics and its unlocked achievements in memory and in a
 * tab-separated text file. The constructor loads the file. The setters and UnlockAchievement
 * change the tables under a lock and mark them changed. Update, called by the toolkit, rewrites
 * the whole file only when something changed since its last write. Read and write failures from
 * I/O or access are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GalsaNia.PlatformToolkit.Statistics;

namespace GalsaNia.PlatformToolkit.PlatformManagers
{
    public class DesktopStatisticsManager : AbstractStatisticsManager
    {
        private const string INT_STAT = "int";
        private const string FLOAT_STAT = "float";
        private const string ACHIEVEMENT = "achievement";

        private readonly IPlatformControl _control;
        private readonly string _filePath;
        private readonly Dictionary<string, int> _intStats = new Dictionary<string, int>();
        private readonly Dictionary<string, float> _floatStats = new Dictionary<string, float>();
        private readonly HashSet<string> _achievements = new HashSet<string>();
        /// <summary>
        /// Guards the three tables and _changed; Update takes a snapshot under it and writes the
        /// file outside it.
        /// </summary>
        private readonly object _lock = new object();
        private bool _changed;

        public DesktopStatisticsManager(IPlatformControl control, string filePath)
        {
            _control = control;
            _filePath = filePath;

            Load();
        }

        // the game passes increments (1 per use, the distance walked since its last call), so they are added up
        public override void SetStat(string name, int value)
        {
            lock (_lock)
            {
                int current;
                // A missing name reads as 0, so the first call stores the value itself; calls with
                // 3 and then 2 leave 5.
                _intStats.TryGetValue(name, out current);
                _intStats[name] = current + value;
                _changed = true;
            }
        }

        public override void SetStat(string name, float value)
        {
            lock (_lock)
            {
                float current;
                // Same rule as the int version; int and float stats with the same name are kept
                // apart.
                _floatStats.TryGetValue(name, out current);
                _floatStats[name] = current + value;
                _changed = true;
            }
        }

        public override void UnlockAchievement(string id)
        {
            lock (_lock)
            {
                // An id that is already unlocked changes nothing and isn't logged again.
                if (!_achievements.Add(id))
                {
                    return;
                }

                _changed = true;
            }

            // Logged outside the lock.
            _control.Log("Achievement unlocked: " + id);
        }

        internal void Update()
        {
            string[] lines;
            lock (_lock)
            {
                if (!_changed)
                {
                    return;
                }

                // Cleared before the write; if the write then fails, nothing is written again
                // until another change sets the flag.
                _changed = false;
                // The lines look like "int<TAB>name<TAB>7", "float<TAB>name<TAB>1.5" and
                // "achievement<TAB>id"; the "R" format lets floats read back exactly.
                lines = _intStats.Select(s => INT_STAT + "\t" + s.Key + "\t" + s.Value.ToString(CultureInfo.InvariantCulture))
                    .Concat(_floatStats.Select(s => FLOAT_STAT + "\t" + s.Key + "\t" + s.Value.ToString("R", CultureInfo.InvariantCulture)))
                    .Concat(_achievements.Select(a => ACHIEVEMENT + "\t" + a))
                    .ToArray();
            }

            // Only I/O and access errors are caught and logged; any other exception goes on to the
            // caller of Update.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                File.WriteAllLines(_filePath, lines);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Statistics: could not write " + _filePath + ": " + e.Message);
            }
        }

        private void Load()
        {
            // With no file yet, the tables start empty.
            if (!File.Exists(_filePath))
            {
                return;
            }

            string[] lines;
            try
            {
                lines = File.ReadAllLines(_filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Statistics: could not read " + _filePath + ": " + e.Message);
                return;
            }

            // A line whose kind and field count don't match, or whose number doesn't parse, is
            // skipped; a later line for the same name replaces an earlier one.
            foreach (var line in lines)
            {
                var parts = line.Split('\t');
                int intValue;
                float floatValue;
                if (parts.Length == 3 && parts[0] == INT_STAT && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                {
                    // A loaded value replaces what is there, unlike SetStat, which adds.
                    _intStats[parts[1]] = intValue;
                }
                else if (parts.Length == 3 && parts[0] == FLOAT_STAT && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
                {
                    _floatStats[parts[1]] = floatValue;
                }
                else if (parts.Length == 2 && parts[0] == ACHIEVEMENT)
                {
                    _achievements.Add(parts[1]);
                }
            }
        }
    }
}
