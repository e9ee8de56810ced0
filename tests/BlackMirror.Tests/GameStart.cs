using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GalsaNia.BlackMirror;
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
                // Goes up from the test binaries to the folder with the solution file; the data
                // folder sits next to it.
                var folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "BlackMirror.sln")))
                {
                    folder = Path.GetDirectoryName(folder);
                }
                return Path.Combine(folder, "data");
            }
        }

        // dataFolder: a folder of the test's own in place of the shipped data
        public static void Start(string dataFolder = null)
        {
            Start(dataFolder ?? DataFolder, NewUserFolder(), null);
        }

        // Starts on the given data folder, keeping the user's storage in the given folder (the same one for a restart).
        public static void Start(string dataFolder, string userFolder)
        {
            Start(dataFolder, userFolder, null);
        }

        public static void Start(string dataFolder, Action prepare)
        {
            Start(dataFolder, NewUserFolder(), prepare);
        }

        // prepare runs on the reset engine before GameRoot.Main, for the engine content a test hands over.
        public static void Start(string dataFolder, string userFolder, Action prepare)
        {
            PlayerLoop.Reset();
            // Clears GameRoot's static state so Main runs as on a first start: value types go back
            // to their default and references to null, while readonly fields and constants can't
            // be set and are left alone.
            foreach (var field in typeof(GameRoot).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (!field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            Log.Clear();
            // Removed before adding, so repeated starts keep only one handler and each message is
            // logged once.
            UnityEngine.Application.logMessageReceived -= OnLog;
            UnityEngine.Application.logMessageReceived += OnLog;
            // Points inside the data folder, so resources under BlackMirror_Data are found as in
            // the shipped layout.
            UnityEngine.Application.dataPath = Path.Combine(dataFolder, "BlackMirror_Data");
            UnityEngine.Application.persistentDataPath = userFolder;
            if (prepare != null)
            {
                prepare();
            }
            GameRoot.Main();
        }

        private static string NewUserFolder()
        {
            return Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));
        }

        private static void OnLog(string condition, string stackTrace, LogType type)
        {
            // Locked since messages may be logged from more than one thread.
            lock (Log)
            {
                Log.Add(condition);
            }
        }
    }
}
