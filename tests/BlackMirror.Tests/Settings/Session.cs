using System;
using System.IO;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BlackMirror.Tests.Settings
{
    // The program started for the settings and savegame jobs. The "GUI" scene is engine content and is not shipped,
    // so the part of it these jobs reach is built from its real components; the start's steps that wait for that
    // scene (the menu's first state, the version) and the logic package the game would load are done here.
    public static class Session
    {
        // The game goes on in a close-up, a context without a scene of its own (scenes are engine content and not shipped).
        public const string Logic = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""itm_key""><property name=""Found"">false</property></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property><property name=""ActivePlayer"">chr_david</property><property name=""ActiveCameraId"">cam_desk</property></asset>
</package>";

        // Starts the program and builds the GUI's part; the test may add view models before the first frame.
        public static void Start(string dataFolder, string userFolder)
        {
            // BuildGui needs the program started, and the version is set only after both; the
            // saved gameVersion comes from here.
            GameStart.Start(dataFolder, userFolder);
            BuildGui();
            // Only the first line of the data folder's version file is used; an empty file makes
            // [0] throw.
            ServiceLocator.GetService<IGameControl>().GameVersion = File.ReadAllLines(Path.Combine(dataFolder, "version"))[0];
        }

        public static T ViewModel<T>(string id) where T : ViewModel
        {
            // The RectTransform is added at creation so the view model is a UI object.
            var viewModel = new GameObject(id, typeof(RectTransform)).AddComponent<T>();
            viewModel.id = id;
            // GUIRoot exists only after Start has run BuildGui; otherwise Find returns null and
            // this line throws.
            viewModel.transform.SetParent(GameObject.Find("GUIRoot").transform);
            return viewModel;
        }

        public static void WaitForServices()
        {
            var services = new object[]
            {
                ServiceLocator.GetService<IConfig>(), ServiceLocator.GetService<ISavegameManager>(),
                ServiceLocator.GetService<IInputManager>(), ServiceLocator.GetService<ISoundManager>()
            };
            // Each service is cast to IInitializable, so one that does not implement it throws
            // here instead of being skipped.
            Frames.Until(() => Array.TrueForAll(services, s => ((IInitializable)s).IsInitialized));

            // the audio mixers are engine content that the shipped audio settings lack: the master group is handed over
            ((SoundManager)services[3]).AudioSettings.MasterGroup = new AudioMixerGroup(new AudioMixer("Master"), "Master");
        }

        public static void LoadLogic()
        {
            // A unique folder per call; it is deleted only after loading is done, once the loader
            // no longer needs the files.
            var folder = Path.Combine(Path.GetTempPath(), "bm-logic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "test.manifest"), "<manifest><package name=\"test\" file=\"test.xml\"/></manifest>");
            File.WriteAllText(Path.Combine(folder, "test.xml"), Logic);
            var loader = ServiceLocator.GetService<IAssetLoader>();
            // The manifest names package "test" in test.xml, which matches the package name in
            // Logic.
            loader.SetManifest(AssetManifestFactory.BuildFromXml(Path.Combine(folder, "test.manifest")));
            var loading = loader.LoadAllPackages();
            Frames.Until(() => loading.IsDone);
            Directory.Delete(folder, true);
        }

        public static void EnterMenu(string stateId)
        {
            var menu = ServiceLocator.GetService<IMenuStateMachine>();
            // Initialize is a coroutine, so it runs on the coroutine root, and the wait ends when
            // the menu reports the requested state.
            ServiceLocator.GetService<ICoroutineRoot>().RunAsync(menu.Initialize(stateId));
            Frames.Until(() => menu.CurrentStateId == stateId);
        }

        public static void StartGame(string snapshotId)
        {
            // The id must be an asset with a GameSnapshotProvider component, as snap_new has.
            var snapshot = ServiceLocator.GetService<AssetPool>().GetComponentById<IGameSnapshotProviderComponent>(snapshotId);
            var start = ServiceLocator.GetService<IGameControl>().StartGame(snapshot);
            Frames.Until(() => start.IsDone);
        }

        private static void BuildGui()
        {
            // The name is looked up by ViewModel through GameObject.Find.
            new GameObject("GUIRoot");
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var footer = new GameObject("InputFooter", typeof(RectTransform)).AddComponent<InputFooter>();
            footer.FooterElementParent = footer.GetComponent<RectTransform>();
            footer.FooterElementPrefab = new GameObject("FooterElement", typeof(RectTransform));
            footer.FooterElementPrefab.AddComponent<Image>();
            new GameObject("Text", typeof(RectTransform)).AddComponent<Text>().transform.SetParent(footer.FooterElementPrefab.transform);
            // The template stays inactive so it takes no part in the scene itself.
            footer.FooterElementPrefab.SetActive(false);

            var vr = new GameObject("VRManager");
            // A component added to an inactive object gets no Awake until activation, so the VR
            // camera is set before VRManager starts.
            vr.SetActive(false);
            vr.AddComponent<VRManager>().VRUICamera = new GameObject("VRUICamera").AddComponent<Camera>();
            vr.SetActive(true);

            var fader = new GameObject("ScreenFader").AddComponent<ScreenFader>();
            fader.FullScreenImage = new GameObject("FullScreenImage", typeof(RectTransform)).AddComponent<Image>();
        }
    }
}
