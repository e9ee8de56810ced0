using System;
using System.IO;
using System.Reflection;
using BlackMirror.Tests.Scenes;
using BlackMirror.Tests.Screens;
using GalsaNia.BlackMirror;
using GalsaNia.BlackMirror.Assets.Code.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;

namespace BlackMirror.Tests.Debugging
{
    // The program started with "-debug dev" on a copy of the shipped data whose logic package holds the test's assets,
    // with the GUI scene's objects built by the tests' Gui, and run to the end of its start.
    public sealed class DebugGame : IDisposable
    {
        private readonly SceneData _data = new SceneData();
        private readonly string _home;

        // data: adds to the data folder what the test needs beyond the logic
        public DebugGame(string assets, Action<string> data = null)
        {
            // The test's assets become the whole core package of the copied data.
            _data.Write(Path.Combine("logic", "core.xml"), "<package name=\"core\">" + assets + "</package>");
            if (data != null)
            {
                data(_data.Folder);
            }

            // The home folder holds the documents with the snapshots (PathUtil.GetUserPath) and the player's log: the test's user has a fresh one.
            _home = System.Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(HomeFolder, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", HomeFolder);

            // What "-debug dev" on the command line gives; a test can't set the command line, so it sets DebugUtil's cache.
            SetDebugMode(DebugUtil.DebugMode.Development);
            // A constructor that throws never reaches the caller's Dispose, so HOME and the debug
            // mode are put back here before rethrowing.
            try
            {
                new Gui(null, false, Gui.WithCutsceneCameraSystem(_data));
                Frames.Until(GameRoot.IsRootInitializted);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string HomeFolder
        {
            get { return Path.Combine(_data.Folder, "home"); }
        }

        /// <summary>
        /// The id must name an asset with a GameSnapshotProvider component; this returns only once
        /// the start operation is done.
        /// </summary>
        public void StartGame(string snapshotId)
        {
            var snapshot = ServiceLocator.GetService<AssetPool>().GetComponentById<IGameSnapshotProviderComponent>(snapshotId);
            var start = ServiceLocator.GetService<IGameControl>().StartGame(snapshot);
            Frames.Until(() => start.IsDone);
        }

        public void Dispose()
        {
            // Puts back what the constructor changed: null leaves the debug mode unset.
            SetDebugMode(null);
            System.Environment.SetEnvironmentVariable("HOME", _home);
            _data.Dispose();
        }

        private static void SetDebugMode(DebugUtil.DebugMode? mode)
        {
            // The field is found by name, so if it is renamed GetField returns null and this line
            // throws a NullReferenceException.
            typeof(DebugUtil).GetField("_currentDebugMode", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, mode);
        }
    }
}
