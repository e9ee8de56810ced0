using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Code.Scripts.DebugView;
using GalsaNia.Audio;
using GalsaNia.BlackMirror;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.Snapshots;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Util;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BlackMirror.Tests.Debugging
{
    // The program started with "-debug dev" on a copy of the shipped data whose logic package holds the test's assets.
    // The start stops where it waits for the "GUI" scene, and the cutscene camera prefab that it instantiates after the
    // logic is loaded is engine content too: so the test does the rest of GameRoot's start as GameRoot does it.
    public sealed class DebugGame : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bm-debug-" + Guid.NewGuid().ToString("N"));
        private readonly string _home;

        // data: adds to the data folder what the test needs beyond the logic
        public DebugGame(string assets, Action<string> data = null)
        {
            Copy(GameStart.DataFolder, DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "logic", "core.xml"), "<package name=\"core\">" + assets + "</package>");
            if (data != null)
            {
                data(DataFolder);
            }

            // The home folder holds the documents with the snapshots (PathUtil.GetUserPath) and the player's log: the test's user has a fresh one.
            _home = System.Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(HomeFolder, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", HomeFolder);

            // What "-debug dev" on the command line gives; a test can't set the command line, so it sets DebugUtil's cache.
            SetDebugMode(DebugUtil.DebugMode.Development);
            try
            {
                GameStart.Start(DataFolder);
                // the build's scene that a stop of the game loads: it holds nothing
                UnityEngine.SceneManagement.SceneManager.EmptyScenes.Add("empty");
                BuildGui();
                WaitForServices();
                FinishStart();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string DataFolder
        {
            get { return Path.Combine(_folder, "data"); }
        }

        public string HomeFolder
        {
            get { return Path.Combine(_folder, "home"); }
        }

        public void StartGame(string snapshotId)
        {
            var snapshot = ServiceLocator.GetService<AssetPool>().GetComponentById<IGameSnapshotProviderComponent>(snapshotId);
            var start = ServiceLocator.GetService<IGameControl>().StartGame(snapshot);
            Frames.Until(() => start.IsDone);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            SetDebugMode(null);
            System.Environment.SetEnvironmentVariable("HOME", _home);
            Directory.Delete(_folder, true);
        }

        private static void SetDebugMode(DebugUtil.DebugMode? mode)
        {
            typeof(DebugUtil).GetField("_currentDebugMode", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, mode);
        }

        // The parts of the GUI scene that the jobs here reach: its root, which the benchmark hides; the event system and
        // the input footer, which the overlay's input layer uses; the screen fader, which a context change fades with.
        // Once the footer is there, the user interface manager goes on to the menu header, which is not built, and stops.
        private static void BuildGui()
        {
            var root = new GameObject("GUIRoot").transform;
            new GameObject("EventSystem").AddComponent<EventSystem>().transform.SetParent(root);

            var footer = new GameObject("InputFooter", typeof(RectTransform)).AddComponent<InputFooter>();
            footer.transform.SetParent(root);
            footer.FooterElementParent = (RectTransform)footer.transform;
            footer.FooterElementPrefab = new GameObject("FooterElement", typeof(RectTransform));
            footer.FooterElementPrefab.AddComponent<Image>();
            new GameObject("Text", typeof(RectTransform)).AddComponent<Text>().transform.SetParent(footer.FooterElementPrefab.transform);
            footer.FooterElementPrefab.SetActive(false);

            var fader = new GameObject("ScreenFader").AddComponent<ScreenFader>();
            fader.transform.SetParent(root);
            fader.FullScreenImage = new GameObject("FullScreenImage", typeof(RectTransform)).AddComponent<Image>();
            fader.FullScreenImage.transform.SetParent(fader.transform);
        }

        private static void WaitForServices()
        {
            var services = new object[]
            {
                ServiceLocator.GetService<IResourcePackageManager>(), ServiceLocator.GetService<IPlatformManager>(),
                ServiceLocator.GetService<ISavegameManager>(), ServiceLocator.GetService<IConfig>(), ServiceLocator.GetService<ISoundManager>()
            };
            Frames.Until(() => services.Cast<IInitializable>().All(s => s.IsInitialized));
        }

        // GameRoot.AsyncInitialize after the menu's first state: the version (whose label is in the GUI scene), then from
        // "Loading logic ..." on, less the cutscene camera.
        private static void FinishStart()
        {
            ServiceLocator.GetService<IGameControl>().GameVersion = File.ReadAllText(Path.Combine(PathUtil.GetDataPath(), "version")).Split('\n').First();

            var loader = ServiceLocator.GetService<IAssetLoader>();
            loader.SetManifest(AssetManifestFactory.BuildFromXml(PathUtil.Combine(PathUtil.GetLogicPath(), "BlackMirror.manifest")));
            var logic = loader.LoadAllPackages();
            Frames.Until(() => logic.IsDone);

            var root = typeof(GameRoot).GetField("_coreRoot", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            ServiceLocator.GetService<IMessageBus>().Publish(new GameRootInitializedMessage(root));
            if (!GameRoot.IsKioskMode() && DebugUtil.GetCurrentDebugMode() != DebugUtil.DebugMode.None)
            {
                var rootObject = GameObject.Find("# ROOT #");
                rootObject.AddComponent<DebugView>();
                rootObject.AddComponent<SnapshotBehaviour>();
            }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var folder in Directory.GetDirectories(from))
            {
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }
}
