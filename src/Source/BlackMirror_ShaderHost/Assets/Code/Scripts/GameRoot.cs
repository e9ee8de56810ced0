/*
 * Boots the game outside the editor. Before the first scene loads, it reads the command line for a
 * kiosk flag, builds a persistent root object with a coroutine host, loads an optional shaders
 * bundle and hands a GameRoot instance to GameCoreRoot as a plugin. Configure fills the service
 * manager with the game's services, picking some implementations by editor, kiosk and console
 * state. AsyncInitialize then runs across frames on the coroutine host: it waits for core
 * initialization, starts the menu state machine and music, sets the version, loads the logic
 * packages and creates the cutscene camera. Only after that does it mark the root initialized and
 * publish a message. All shared state is static, so the root object and coroutine host are created
 * before anything that reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Entities;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Assets;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AttachmentSystem;
using Assets.Code.Scripts.Benchmark;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.Snapshots;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Kiosk;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Vision;
using GalsaNia.BlackMirror.Assets.Code.Util;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Remoting;
using GalsaNia.GameCoreLib.Views;
using UnityEngine;

namespace GalsaNia.BlackMirror
{
    /// <summary>
    /// The instance is handed to the core as an IPluginRoot. Everything it relies on lives in
    /// static fields, so there is one root per process no matter how many instances exist.
    /// </summary>
    public class GameRoot : IPluginRoot
    {
        protected static GameObject _rootGameObject = null;
        protected static GameCoreRoot _coreRoot;
        protected static IPluginRoot _gameRoot;
        protected static CoroutineRoot _coroutineRoot;
        protected static bool _rootInitialized;

        public static SystemLanguage SystemLanguage;
        public static RuntimePlatform Platform;

        /// <summary>
        /// Set only in Main from the command line. Later steps read it to choose the menu state
        /// machine and the music, to skip reading the version file and to keep the debug components
        /// off.
        /// </summary>
        public static bool _kioskMode = false;
        public static AssetBundle ShadersBundle;

        public static bool IsKioskMode()
        {
            return _kioskMode;
        }

        /// <summary>
        /// Filled once in CreateGameRoot from Screen.resolutions. The HashSet keeps only one of any
        /// entries that compare equal.
        /// </summary>
        public static HashSet<Resolution> Resolutions {get; private set; }

        /// <summary>
        /// Unity calls this before the first scene loads. In the editor it returns at once, so the
        /// editor path creates no root here.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Main()
        {
            if (Application.isEditor)
                return;

            // Skipping creation when a core root already exists keeps a second call from building
            // another root object. CreateGameRoot repeats the same check.
            if (!IsGameRootCreated())
            {
                Debug.Log("Creating GameRoot ...");

                string[] cmd = System.Environment.GetCommandLineArgs();
                Debug.Log("CommandLineArguments: " + string.Join(",", cmd));

                // The match is exact and case-sensitive, so only the literal argument -kiosk turns
                // kiosk mode on.
                if (cmd.Any(a => a == "-kiosk"))
                {
                    Debug.Log("Running game in KIOSK mode!");
                    _kioskMode = true;
                }

                CreateGameRoot(new GameRoot());
            }
        }

        public static bool IsGameRootCreated()
        {
            return _coreRoot != null;
        }

        public static bool IsRootInitializted()
        {
            return _rootInitialized;
        }

        /// <summary>
        /// Order matters here. The root object and coroutine host are built before
        /// GameCoreRoot.Create because Configure reads _rootGameObject and _coroutineRoot when
        /// registering services. The coroutine that finishes initialization is started only once
        /// the core root exists.
        /// </summary>
        protected static void CreateGameRoot(params IPluginRoot[] plugins)
        {
            if (_coreRoot != null)
                return;

            SystemLanguage = Application.systemLanguage;
            Platform = Application.platform;

            Resolutions = new HashSet<Resolution>(Screen.resolutions);

            if (Platform == RuntimePlatform.XboxOne)
            {
                // On XboxOne, vSyncCount 0 turns off vertical sync, so frame pacing is not tied to
                // the display refresh.
                QualitySettings.vSyncCount = 0;
            }

            _rootGameObject = new GameObject("# ROOT #");
            // DontDestroyOnLoad keeps the root, its coroutine host and the components added to it
            // alive across scene changes.
            GameObject.DontDestroyOnLoad(_rootGameObject);

            _coroutineRoot = _rootGameObject.AddComponent<CoroutineRoot>();

            PathUtil.Initialize();

            var shaderFilepath = Path.Combine(PathUtil.GetGameDataPath(), "shaders");
            // The shaders bundle is optional. When the file is missing, ShadersBundle stays null.
            if (File.Exists(shaderFilepath))
            {
                Debug.Log("loading shaders file ...");
                ShadersBundle = AssetBundle.LoadFromFile(shaderFilepath);
                Debug.Log("loaded");
            }

            _coreRoot = GameCoreRoot.Create(plugins);
           
            _coroutineRoot.StartCoroutine(AsyncInitialize(_coreRoot));

            Logger.LogCallback = msg => Debug.Log("[CORE] " + msg);
        }

        protected static IEnumerator AsyncInitialize(GameCoreRoot root)
        {
            Debug.Log("Starting to Initialize!");

            var start = DateTime.Now;
            
            // The core's initialize operation is polled once per frame via yield return null, and
            // elapsed time is measured with DateTime.Now.
            var initOp = root.Initialize();

            while (!initOp.IsDone)
            {
                yield return null;
            }

            Debug.Log(string.Format("initialized in {0} ms", (DateTime.Now - start).TotalMilliseconds));

            var exp = (initOp as InitializationOp).Exception;
            // An initialization exception is only logged. Startup still goes on to the menu state
            // machine below.
            if (exp != null)
            {
                Debug.LogError("ERROR DURING INITIALIZATION!");
                Debug.LogException(exp);
            }

            var menuState = Application.isEditor ? "SplashScreen" : "SplashScreen";

            var stateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            var op = stateMachine.Initialize(menuState);

            // The nested enumerator is stepped by hand and each yielded value is passed up, so
            // Unity honors any waits it yields while still inside this coroutine.
            while (op.MoveNext())
            {
                yield return op.Current;
            }
            if (IsKioskMode())
            {
                ServiceLocator.GetService<ISoundManager>().PlayMusic(100, "gc_menu_loop", null, 0.5f, true);
            }
            else
            {
                ServiceLocator.GetService<ISoundManager>().PlayMusic(100, "bm_maintheme_demo", null, 0.5f, true);
            }
            // SetVersion runs after the menu state machine is initialized because it looks up the
            // version view through the service locator.
            SetVersion();

            var splash = UnityEngine.Object.FindObjectOfType<SplashScript>();
            // The splash screen is told that loading is done only if one exists in the loaded
            // scene.
            if (splash != null)
            {
                splash.SetLoadingDone();
            }

            Debug.Log("Loading logic ...");

            start = DateTime.Now;

            var loader = ServiceLocator.GetService<IAssetLoader>();
            // The manifest is read from BlackMirror.manifest under the logic path and must be set
            // on the loader before LoadAllPackages is called.
            var manifest = AssetManifestFactory.BuildFromXml(PathUtil.Combine(PathUtil.GetLogicPath(), "BlackMirror.manifest"));
            loader.SetManifest(manifest);
            var logicOp = loader.LoadAllPackages();

            // The loading screen and the LoadLogic transition start only if the state machine is
            // still on SplashScreen. Otherwise the packages load with no loading screen attached.
            if (stateMachine.CurrentStateId == "SplashScreen")
            {
                ServiceLocator.GetService<ILoadingScreen>().SetOperation(logicOp);
                stateMachine.StartTransition("LoadLogic");
            }

            while (!logicOp.IsDone)
            {
                yield return null;
            }

            // The cutscene camera prefab is fetched as a global asset, so this must run after the
            // logic packages finish loading. The instance is kept across scenes and handed to the
            // quality manager.
            var prefab = ServiceLocator.GetService<IResourcePackageManager>().GetGlobalAsset<GameObject>("CutsceneCameraSystem");
            var instance = UnityEngine.Object.Instantiate(prefab);
            UnityEngine.Object.DontDestroyOnLoad(instance);

            ServiceLocator.GetService<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.IQualityManager>().SetCutsceneCamera(instance);

            // The root counts as initialized only after logic loading and cutscene camera setup.
            // The initialized message is published right after.
            _rootInitialized = true;

            Debug.Log(string.Format("loaded logic in {0} ms", (DateTime.Now - start).TotalMilliseconds));

            ServiceLocator.GetService<IMessageBus>().Publish(new Assets.Code.Scripts.Messages.GameRootInitializedMessage(root));

            // The debug view and snapshot components are added only outside kiosk mode and only
            // when a debug mode is active.
            if (!IsKioskMode())
            {
                if (DebugUtil.GetCurrentDebugMode() != DebugUtil.DebugMode.None)
                {
                    _rootGameObject.AddComponent<global::Assets.Code.Scripts.DebugView.DebugView>();
                    _rootGameObject.AddComponent<SnapshotBehaviour>();
                }
            }
        }


        /// <summary>
        /// Reads the version text from a "version" file under the data path, except in kiosk mode
        /// or when the file is absent, where the text stays empty. Only its first line is used.
        /// </summary>
        private static void SetVersion()
        {
            string versionString = string.Empty;
            if (!IsKioskMode())
            {
                var filepath = System.IO.Path.Combine(PathUtil.GetDataPath(), "version");
                if (System.IO.File.Exists(filepath))
                {
                    versionString = System.IO.File.ReadAllText(filepath);
                }

            }
            // Splitting on newline always gives at least one element, even for an empty string, so
            // First never throws. For example, "abc\ndef" becomes "abc" and an empty string
            // becomes "".
            var versionParts = versionString.Split(new char[] { '\n' });
            var firstLine = versionParts.First();

            // Only debug modes ordered at or above Version show the text in the version view.
            // Otherwise the view gets an empty string, while IGameControl always receives the
            // first line.
            if (DebugUtil.GetCurrentDebugMode() >= DebugUtil.DebugMode.Version)
            {
                ServiceLocator.GetService<IVersionView>().SetVersion(firstLine);
            }
            else {
                ServiceLocator.GetService<IVersionView>().SetVersion(string.Empty);
            }
            ServiceLocator.GetService<IGameControl>().GameVersion = firstLine;
        }

        /// <summary>
        /// Registers the game's services with the core's service manager. It uses the static root
        /// object and coroutine host, so CreateGameRoot must have set them first.
        /// </summary>
        public virtual void Configure(IServiceManager services)
        {
            // GameUpdater is added as a component on the persistent root so Unity drives its
            // update methods. That same component is registered as the update provider.
            services.RegisterInstance<IUpdateProvider>(null, _rootGameObject.AddComponent<GameUpdater>());
            services.RegisterSingleton<ITimeScaleManager, TimeScaleManager>(string.Empty);
            services.RegisterInstance<ICoroutineRoot>(null, _coroutineRoot);
            services.RegisterSingleton<ILocalizationService, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.UnityLocalizationService>(string.Empty);
            services.RegisterAlias<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.ILanguageProvider, ILocalizationService>(string.Empty);

            // The editor loads assets through UnityAssetLoader; builds use CompressedAssetLoader.
            if (Application.isEditor)
                services.RegisterSingleton<IAssetLoader, UnityAssetLoader>(string.Empty);
            else
                services.RegisterSingleton<IAssetLoader, CompressedAssetLoader>(string.Empty);

            // Kiosk mode swaps in KioskMenuStateMachine. AsyncInitialize still starts it in the
            // SplashScreen state.
            if (IsKioskMode())
            {
                services.RegisterSingleton<IMenuStateMachine, KioskMenuStateMachine>(string.Empty);
            }
            else
            {
                services.RegisterSingleton<IMenuStateMachine, MenuStateMachine>(string.Empty);
            }
            services.RegisterSingleton<IUserInterfaceManager, UserInterfaceManager>(string.Empty);
            services.RegisterSingleton<ICameraManager, CameraManager>(string.Empty);
            services.RegisterAlias<GalsaNia.GameCoreLib.GameComponents.ICameraManagerCore, ICameraManager>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Input.IInputManager, GalsaNia.BlackMirror.Assets.Code.Scripts.Input.InputManager>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.INotificationManager, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.NotificationManager>(string.Empty);
            services.RegisterSingleton<IGameControl, UnityGameControl>(string.Empty);
            services.RegisterSingleton<ISceneManager, SceneManager>(string.Empty);
            services.RegisterSingleton<ISceneObjectMap, SceneObjectMap>(string.Empty);
            services.RegisterSingleton<IAssetFactory, AssetFactory>(string.Empty);
            services.RegisterSingleton<IPlayerControl, PlayerControl>(string.Empty);
            services.RegisterSingleton<ICompanionControl, CompanionControl>(string.Empty);
            services.RegisterSingleton<IPickingControl, PickingControl>(string.Empty);
            services.RegisterSingleton<ICloseupControl, CloseupControl>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.IIngameInputManager, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.IngameInputManager>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.IPlatformManager, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.PlatformManager>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.ISavegameManager, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.SavegameManager>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.IConfig, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.Config>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Application.IQualityManager, GalsaNia.BlackMirror.Assets.Code.Scripts.Application.QualityManager>(string.Empty);
            services.RegisterSingleton<IResourcePackageManager, AssetBundleResourcePackageManager>(string.Empty);
            services.RegisterSingleton<IContextResourceMapping, ContextResourceMapping>(string.Empty);
            services.RegisterSingleton<IStubView, DebugSequenceView>(string.Empty);
            services.RegisterAlias<IDialogView, ISpokenTextView>(string.Empty);
            services.RegisterSingleton<IAutoAnimationFilter, AnimationFilter>(string.Empty);
            services.RegisterSingleton<IAnimationResourceProvider, AnimationResourceProvider>(string.Empty);
            services.RegisterSingleton<IEntityDatabase, EntityDatabase>(string.Empty);
            services.RegisterSingleton<IAnimationEventSystem, AnimationEventSystem>(string.Empty);
            services.RegisterSingleton<IAttachmentSystem, AttachmentSystem>(string.Empty);
            services.RegisterSingleton<IVisionSystem, UnityVisionSystem>(string.Empty);

            // The remote servers are registered only on non-console platforms. A failure is logged
            // as a warning, and registration of the remaining services continues.
            if (!UnityEngine.Application.isConsolePlatform)
            {
                try
                {
                    services.RegisterRemoteServer<IKape2RemoteServer, IKape2RemoteServer>("Kape2", "localhost", 9110);
                    services.RegisterAlias<IRemoteServer, IKape2RemoteServer>(string.Empty);
                }catch(Exception exp)
                {
                    UnityEngine.Debug.LogWarning("unable to initialize network");
                    UnityEngine.Debug.LogException(exp);
                }
            }

            services.RegisterSingleton<IBenchmarkRunner, BenchmarkRunner>(string.Empty);

            // The gameplay recorder is registered only on non-console platforms when a debug mode
            // is active.
            if (!UnityEngine.Application.isConsolePlatform)
            {
                if (DebugUtil.GetCurrentDebugMode() != DebugUtil.DebugMode.None)
                {
                    services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.IGameplayRecorder, GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.DefaultGameplayRecorder>(string.Empty);
                }
            }

            services.RegisterSingleton<IResourceManager, GalsaNia.Audio.ResourceManager>(string.Empty);
            services.RegisterSingleton<ISoundManager, GalsaNia.Audio.SoundManager>(string.Empty);
            services.RegisterAlias<IAudioResourceProvider, IResourceManager>(string.Empty);
            services.RegisterSingleton<GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem.IAudioListenerControl, GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem.AudioListenerControl>(string.Empty);
            
            // Same guard as above: a failure to register the server on port 9111 is logged and
            // does not stop configuration.
            if (!UnityEngine.Application.isConsolePlatform)
            {
                try
                {
                    services.RegisterServer<IUnityRemoteServer, UnityRemoteServer>("Unity", 9111);
                }catch(Exception exp)
                {
                    UnityEngine.Debug.LogWarning("unable to initialize network");
                    UnityEngine.Debug.LogException(exp);
                }
            }
        }
    }
}
