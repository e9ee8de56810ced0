using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GalsaNia.BlackMirror;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace BlackMirror.Tests
{
    // Starts the game as the player does: GameRoot.Main with the shipped data, under the engine stand-in's loop.
    public static class GameStart
    {
        public static readonly List<string> Log = new List<string>();

        public static string DataFolder
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "BlackMirror.sln")))
                {
                    folder = Path.GetDirectoryName(folder);
                }
                return Path.Combine(folder, "data");
            }
        }

        public static void Start()
        {
            PlayerLoop.Reset();
            foreach (var field in typeof(GameRoot).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (!field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            Log.Clear();
            UnityEngine.Application.logMessageReceived -= OnLog;
            UnityEngine.Application.logMessageReceived += OnLog;
            UnityEngine.Application.dataPath = Path.Combine(DataFolder, "BlackMirror_Data");
            UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));
            GameRoot.Main();
        }

        private static void OnLog(string condition, string stackTrace, LogType type)
        {
            lock (Log)
            {
                Log.Add(condition);
            }
        }
    }
}
