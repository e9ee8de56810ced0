/*
 * Manages the GUI layer: it loads the additive GUI scene, indexes its view models, cameras and
 * canvases, and applies display settings. The constructor registers the "gfx_resolution" setting
 * and subscribes to bus messages. Initialize hands LoadGUIAsync to a coroutine job and marks the
 * manager initialized only when that job completes, and MayInitialize holds this back until
 * resources are ready. Lookups log a warning and return null for unknown ids, including any call
 * made before loading fills the dictionaries. Config changes push brightness to the notification
 * camera and a parsed resolution to the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using UnityEngine.SceneManagement;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using Assets.Code.Scripts.UI.Stylesheets;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    internal class UserInterfaceManager : IUserInterfaceManager, IInitializable
    {
        /// <summary>
        /// Keyed by each ViewModel's id; filled once in LoadGUIAsync, where Dictionary.Add throws
        /// on a duplicate id.
        /// </summary>
        private Dictionary<string, ViewModel> Viewmodels = new Dictionary<string, ViewModel>();
        /// <summary>
        /// Keyed by the camera's GameObject name; UpdateBrightness depends on an entry named
        /// "NotificationCamera".
        /// </summary>
        private Dictionary<string, Camera> UICameras = new Dictionary<string, Camera>();
        /// <summary>
        /// Keyed by the canvas's GameObject name; like the other maps, a duplicate name makes Add
        /// throw during loading.
        /// </summary>
        private Dictionary<string, Canvas> UICanvases = new Dictionary<string, Canvas>();
        private const string GUI_SCENE_NAME = "GUI";

        /// <summary>
        /// Found by name once the scene has loaded and marked to survive later scene loads.
        /// </summary>
        private GameObject GUIRoot;

        private IJobSystem _jobs;
        private IMessageBus _bus;
        private IInputManager _inputManager;
        private IResourcePackageManager _resources;
        private ISavegameManager _savegames;
        private IConfig _config;

        /// <summary>
        /// Used until a config change reads the "gamma" setting.
        /// </summary>
        private float _brightness = 0.5f;
        private Resolution _resolution = new Resolution();
        /// <summary>
        /// No code here changes it, so every resolution change requests fullscreen.
        /// </summary>
        private bool _fullScreen = true;

        public UserInterfaceManager(IJobSystem jobs, IMessageBus bus, IInputManager inputManager, IResourcePackageManager resources, ISavegameManager savegames, IConfig config)
        {
            _jobs = jobs;
            _bus = bus;
            _inputManager = inputManager;
            _resources = resources;
            _savegames = savegames;
            _config = config;
            // The default value is the current desktop resolution as a string, and
            // GetResolutionStrings is passed as a delegate to the setting.
            _config.RegisterSetting(new BaseConfigSetting("gfx_resolution", Screen.currentResolution.ToString(), GetResolutionStrings), SettingsCategory.Quality, 0);

            // Startup applies the stored resolution; the other two handlers follow localization
            // and settings changes.
            _bus.Subscribe<GameRootInitializedMessage>(OnGameRootInitialized);
            _bus.Subscribe<TextLocalizationChangedMessage>(OnLocaChanged);
            _bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);

        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Initialization waits until the resource package manager reports it is initialized.
        /// </summary>
        public bool MayInitialize
        {
            get
            {
                return _resources.IsInitialized;
            }
        }

        public ViewModel GetViewmodel(string id)
        {
            if (Viewmodels.ContainsKey(id))
            {
                return Viewmodels[id];
            }
            else
            {
                Debug.LogWarning("Could not find viewmodel with id " + id);
                return null;
            }
        }

        public Camera GetUICamera(string id)
        {
            if (UICameras.ContainsKey(id))
            {
                return UICameras[id];
            }
            else
            {
                Debug.LogWarning("Could not find ui camera with id " + id);
                return null;
            }
        }

        public Canvas GetUICanvas(string id)
        {
            if (UICanvases.ContainsKey(id))
            {
                return UICanvases[id];
            }
            else
            {
                Debug.LogWarning("Could not find ui canvas with id " + id);
                return null;
            }
        }

        /// <summary>
        /// Spaces and "Hz" are stripped, then the string is split on 'x' and '@'. For example,
        /// "1920 x 1080 @ 60Hz" becomes "1920x1080@60" and then ["1920","1080","60"], which must
        /// match width, height and refresh rate. Two parts match on size alone, and the first hit
        /// is returned. With no match it returns the first supported resolution, or a zero-sized
        /// Resolution when none exist, which UpdateResolution ignores.
        /// </summary>
        private Resolution StringToResolution(string s)
        {
            s = s.Replace("Hz", string.Empty).Replace(" ", string.Empty);
            var values = s.Split(new char[] { 'x', '@' });
            if(values.Length == 2)
            {
                foreach (var res in Screen.resolutions)
                    if (res.width.ToString() == values[0])
                        if (res.height.ToString() == values[1])
                            return res;
            }
            else if(values.Length == 3)
            {
                foreach(var res in Screen.resolutions)
                    if (res.width.ToString() == values[0])
                        if (res.height.ToString() == values[1])
                            if (res.refreshRate.ToString() == values[2])
                                return res;
            }

            if(Screen.resolutions.Count() > 0)
            {
                return Screen.resolutions[0];
            }
            
            return new Resolution();
        }

        private HashSet<string> _resolutionStrings;
        /// <summary>
        /// Built once from Screen.resolutions on first call and cached; later calls return the same
        /// set.
        /// </summary>
        private HashSet<string> GetResolutionStrings()
        {
            if(_resolutionStrings == null)
            {
                _resolutionStrings = new HashSet<string>(Screen.resolutions.Select(resolution =>
                {
                    return resolution.ToString();
                }));
            }
            return _resolutionStrings;
        }

        /// <summary>
        /// Applies the stored resolution once the game root is up.
        /// </summary>
        private void OnGameRootInitialized(GameRootInitializedMessage obj)
        {
            if(_config.HasSetting("gfx_resolution"))
            {
                _resolution = StringToResolution(_config.GetSetting<BaseConfigSetting>("gfx_resolution").Value);
                UpdateResolution();
            }
        }

        /// <summary>
        /// Every config change re-reads "gamma" and re-applies the resolution, even if neither
        /// value changed.
        /// </summary>
        private void OnConfigChanged(ConfigChangedMessage obj)
        {
            _brightness = _config.GetSetting<FloatConfigSetting>("gamma").FloatValue;
            UpdateBrightness();

            if (_config.HasSetting("gfx_resolution"))
            {
                _resolution = StringToResolution(_config.GetSetting<BaseConfigSetting>("gfx_resolution").Value);
                UpdateResolution();
            }
        }

        /// <summary>
        /// Each registered view model refreshes its text after a localization change.
        /// </summary>
        private void OnLocaChanged(TextLocalizationChangedMessage msg)
        {
            foreach(var vm in Viewmodels.Values)
            {
                vm.RefreshLocalization();
            }
        }

        /// <summary>
        /// IsInitialized stays false until the "ui-init" job's OnComplete runs, which is after
        /// LoadGUIAsync finishes.
        /// </summary>
        public void Initialize()
        {
            var job = _jobs.CreateJob<CoroutineJob>("ui-init");
            job.Operation = LoadGUIAsync();
            job.OnComplete += () =>
            {
                IsInitialized = true;
            };
        }

        /// <summary>
        /// An active "BlockMouseInput" view model means mouse input is blocked; passing false hides
        /// it.
        /// </summary>
        public void SetMouseInputBlocked(bool blocked)
        {
            var mouseLock = GetViewmodel("BlockMouseInput");
            if (mouseLock != null)
                mouseLock.gameObject.SetActive(blocked);
            else
                Debug.LogWarning("BlockMouseInput viewmodel not found");
        }

        /// <summary>
        /// Static shortcut that resolves the manager through the service locator.
        /// </summary>
        public static Camera FindUICamera(string id)
        {
            return ServiceLocator.Instance.GetService<IUserInterfaceManager>().GetUICamera(id);
        }

        public static Canvas FindUICanvas(string id)
        {
            return ServiceLocator.Instance.GetService<IUserInterfaceManager>().GetUICanvas(id);
        }

        /// <summary>
        /// The steps run in this order: load the scene, index view models, initialize them, index
        /// cameras and canvases, and apply brightness, which needs the camera map. After that it
        /// waits for the input footer service, then sets up in-game input and the menu header.
        /// </summary>
        private IEnumerator LoadGUIAsync()
        {
            Debug.Log("loading GUI");
            // Skips loading if the GUI scene is already present.
            if (!SceneManager.GetSceneByName(GUI_SCENE_NAME).isLoaded)
            {
                var loadGUIScene = SceneManager.LoadSceneAsync(GUI_SCENE_NAME, LoadSceneMode.Additive);
                yield return loadGUIScene;
            }
            else
            {
                Debug.Log("GUI scene already loaded ... not loading GUI scene");
            }
            GUIRoot = GameObject.Find("GUIRoot");
            Object.DontDestroyOnLoad(GUIRoot);

            Debug.Log("initializing viewmodels");
            // Passing true includes inactive view models, so hidden screens are registered too.
            foreach (var go in GUIRoot.GetComponentsInChildren<ViewModel>(true))
            {
                Viewmodels.Add(go.id, go);
            }
            // Every view model is registered before any is initialized.
            foreach (var vm in Viewmodels.Values)
            {
                vm.Initialize(this);
                if(vm.id == "MenuBackground")
                {
                    vm.gameObject.SetActive(true);
                    // Waits one frame after showing the menu background before initializing the
                    // rest.
                    yield return null;
                }
            }

            Debug.Log("fetching gui cameras");
            foreach (Camera c in GUIRoot.GetComponentsInChildren<Camera>(true))
            {
                UICameras.Add(c.gameObject.name, c);
            }

            Debug.Log("fetching gui canvases");
            foreach (Canvas c in GUIRoot.GetComponentsInChildren<Canvas>(true))
            {
                UICanvases.Add(c.gameObject.name, c);
            }

            Debug.Log("enabling/disabling input specific MonoBehaviours");
            foreach (var vm in GUIRoot.GetComponentsInChildren<OnlySpecificInputType>(true))
            {
                vm.Initialize(_bus, _inputManager);
            }

			// Runs here because GetUICamera only finds "NotificationCamera" after the camera map
			// is filled.
			UpdateBrightness();

            // Polls once per frame until some other code registers an IInputFooter service.
            while (ServiceLocator.GetService<IInputFooter>() == null)
            {
                yield return null;
            }

            Debug.Log("loading GUI complete");

            var ingameInput = ServiceLocator.GetService<IIngameInputManager>();
            ingameInput.Initialize();
            MenuHeaderViewModel header = ViewModel.Find("MenuHeader") as MenuHeaderViewModel;
            // Yields on the header's own async setup if it is not yet done.
            if (!header.IsInitialized)
                yield return header.InitializeAsync();

            Debug.Log("initialized IngameInputManager");
        }

        /// <summary>
        /// With worldPositionStays false, the instance keeps its prefab-local layout under the new
        /// parent. The currently selected stylesheet is then applied to every active Style in the
        /// instance.
        /// </summary>
        public static GameObject InstantiateUIElement(GameObject prefab, Transform parent)
        {
            var instance = Object.Instantiate(prefab);
            if (parent != null)
            {
                instance.transform.SetParent(parent, false);
            }
            foreach (var component in instance.GetComponentsInChildren<Style>())
            {
                component.ApplySheet(StyleSheetSelection.Instance.SelectedSheet);
            }
            return instance;
        }

        /// <summary>
        /// Generic twin of the GameObject overload; it returns the instantiated component itself.
        /// </summary>
        public static T InstantiateUIElement<T>(T prefab, Transform parent) where T : Component
        {
            var instance = Object.Instantiate(prefab);
            if (parent != null)
            {
                instance.transform.SetParent(parent, false);
            }
            foreach (var component in instance.GetComponentsInChildren<Style>())
            {
                component.ApplySheet(StyleSheetSelection.Instance.SelectedSheet);
            }
            return instance;
        }

        /// <summary>
        /// Does nothing if the camera is missing, since GetUICamera has already logged that; it
        /// warns separately when the effect component is absent.
        /// </summary>
        private void UpdateBrightness()
        {
            var notificationCamera = GetUICamera("NotificationCamera");
            
            if (notificationCamera != null)
            {
                var effect = notificationCamera.GetComponent<BrightnessEffect>();

                if (effect != null)
                {
                    effect.Brightness = _brightness;
                }
                else
                {
                    Debug.LogWarning("Could not find BrightnessEffect on NotificationCamera");
                }
            }
        }

        /// <summary>
        /// Skips zero sizes, which StringToResolution returns when the platform reports no
        /// resolutions.
        /// </summary>
        private void UpdateResolution()
        {
            if (_resolution.width != 0 && _resolution.height != 0)
            {
                Screen.SetResolution(_resolution.width, _resolution.height, _fullScreen, _resolution.refreshRate);
            }
        }
    }
}
