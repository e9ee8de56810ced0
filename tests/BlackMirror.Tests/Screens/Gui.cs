using System;
using System.IO;
using System.Reflection;
using BlackMirror.Tests.Scenes;
using GalsaNia.Audio;
using GalsaNia.BlackMirror;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace BlackMirror.Tests.Screens
{
    // The "GUI" scene is engine content that is not shipped. This starts the game and builds, under "GUIRoot", the part of
    // that scene the screens need, before the user interface manager collects it as LoadGUIAsync does; a test adds its
    // screens, opens the GUI and plays through the menus with keys and clicks.
    public class Gui
    {
        /// <summary>
        /// Each is made as a child of the main menu's ButtonParent; MainMenuButton finds them by
        /// these names.
        /// </summary>
        private static readonly string[] MainMenuButtons =
        {
            "ContinueLastSave", "ContinueGame", "SaveGame", "LoadGame", "NewGame", "Extras", "Settings", "Controls", "Mappings", "Credits", "MainMenu", "QuitGame"
        };

        /// <summary>
        /// Built once and shared by every Gui made without data of its own.
        /// </summary>
        private static SceneData _shippedData;

        private readonly GameObject _root;

        // kiosk: the fair demo, which the host starts with "-kiosk" (a test host's command line can't carry it);
        // data: a copy of the shipped data of the test's own, with the cutscene camera system
        public Gui(string userFolder = null, bool kiosk = false, SceneData data = null)
        {
            if (data == null)
            {
                data = _shippedData ?? (_shippedData = WithCutsceneCameraSystem(new SceneData()));
            }
            // The kiosk flag is set by the callback passed to the start. The user folder is a new
            // one for each Gui unless one is given.
            GameStart.Start(data.Folder, userFolder ?? Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N")), () => GameRoot._kioskMode = kiosk);
            // the main menu's background scene and the scene a stopped game leaves are engine content as well: empty ones
            SceneManager.EmptyScenes.Add(MainMenuViewModel.MAIN_MENU_SCENE_NAME);
            SceneManager.EmptyScenes.Add("empty");

            _root = new GameObject("GUIRoot", typeof(RectTransform));
            // The event system makes EventSystem.current, which Click's event data is made with.
            _root.AddComponent<EventSystem>();
            Add<Canvas>("UICanvas");
            Add<InputFooter>("InputFooter").FooterElementPrefab = Prefab<Image>("FooterElement").gameObject;
            UICamera("UIBackgroundCamera").gameObject.AddComponent<BlurOptimized>();
            UICamera("UIMenuCamera");
            UICamera("UIScreenCamera").gameObject.AddComponent<BlurOptimized>();
            UICamera("NotificationCamera").gameObject.AddComponent<BrightnessEffect>();
            // Made inactive so that VRUICamera is set before the manager is enabled.
            var vr = Add<VRManager>("VRManager", false);
            vr.VRUICamera = UICamera("VRUICamera");
            vr.gameObject.SetActive(true);
            Add<ScreenFader>("ScreenFader");

            Screen<ViewModel>("MenuBackground");
            Screen<VersionView>("Version");
            Screen<NotificationViewModel>("Notification", false).ButtonPrefab = Prefab<Button>("NotificationButton");
            Screen<LoadingScreenViewModel>("LoadingScreen");
            Screen<MenuHeaderViewModel>("MenuHeader");
            Screen<ViewModel>("Profile").gameObject.AddComponent<Text>();
            var mainMenu = Screen<MainMenuViewModel>("MainMenu");
            foreach (var button in MainMenuButtons)
            {
                Child<LockableButton>(mainMenu.ButtonParent, button);
            }
            Screen<DiaryViewModel>("Diary");
            var questlog = Screen<QuestlogViewModel>("Questlog");
            // The questlog's ScrollRect is filled by Wire with a viewport and content, and the
            // list goes into that content.
            questlog.ListConfig = WidgetList<QuestlogEntryWidget>(questlog.ScrollRect.content, "QuestlogEntry");
        }

        public IMenuStateMachine Menu
        {
            get { return ServiceLocator.GetService<IMenuStateMachine>(); }
        }

        public GameObject Root
        {
            get { return _root; }
        }

        // A view model with its id, its serialized references filled with child objects as the scene has them.
        public T Screen<T>(string id, bool active = true) where T : ViewModel
        {
            var screen = Add<T>(id, active);
            // The id is set after Add, so it is the name the screen is found by.
            screen.id = id;
            return screen;
        }

        public T Add<T>(string name, bool active = true) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Kept inactive while it is parented and wired, so the component's Awake and OnEnable
            // see its references already filled.
            go.SetActive(false);
            go.transform.SetParent(_root.transform, false);
            // RectTransform is already on the object, so it is taken rather than added.
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            Wire(component);
            go.SetActive(active);
            return component;
        }

        private Camera UICamera(string name)
        {
            var camera = Add<Camera>(name);
            camera.gameObject.AddComponent<ColorCorrectionCurves>();
            return camera;
        }

        // The cutscene camera system, which GameRoot's start instantiates from the root bundle, is engine content too.
        public static SceneData WithCutsceneCameraSystem(SceneData data)
        {
            var system = new GameObject("CutsceneCameraSystem");
            // The system's camera is disabled.
            system.AddComponent<Camera>().enabled = false;
            system.AddComponent<HxVolumetricCamera>();
            data.SavePrefab("gamedata/root/CutsceneCameraSystem.prefab", system);
            return data;
        }

        // Runs the start to its end, with the main menu's list shown.
        public void Open()
        {
            Frames.Until(() => GameRoot.IsRootInitializted() && Menu.CurrentStateId == "MainMenu.List" && !Menu.InTransition);
            // the audio mixers are engine content as well: the sound manager gets a master group
            ((SoundManager)ServiceLocator.GetService<ISoundManager>()).AudioSettings.MasterGroup = new AudioMixerGroup(new AudioMixer("Master"), "Master");
            Frames.Run(1);
        }

        // The game's logic, loaded through the game's own loader from a package of the test's.
        public static void Logic(string package)
        {
            // A new folder for each call, deleted once the packages are loaded.
            var folder = Path.Combine(Path.GetTempPath(), "bm-logic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "test.manifest"), "<manifest><package name=\"test\" file=\"test.xml\"/></manifest>");
            File.WriteAllText(Path.Combine(folder, "test.xml"), package);
            var loader = ServiceLocator.GetService<IAssetLoader>();
            loader.SetManifest(AssetManifestFactory.BuildFromXml(Path.Combine(folder, "test.manifest")));
            var loading = loader.LoadAllPackages();
            Frames.Until(() => loading.IsDone);
            Directory.Delete(folder, true);
        }

        // Starts the game from the snapshot, as the menu's buttons do, and waits until it is played.
        public void Play(string snapshotId)
        {
            ServiceLocator.GetService<IGameControl>().StartGame(ServiceLocator.GetService<AssetPool>().GetComponentById<IGameSnapshotProviderComponent>(snapshotId));
            Until("Ingame");
        }

        public void Until(string stateId)
        {
            Frames.Until(() => Menu.CurrentStateId == stateId && !Menu.InTransition);
            // One more frame after the transition has ended.
            Frames.Run(1);
        }

        // A left click on the object, as the event system sends it to its handlers.
        public static void Click(Component target)
        {
            ExecuteEvents.Execute<IPointerClickHandler>(target.gameObject, h => h.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }));
            Frames.Run(1);
        }

        public static LockableButton MainMenuButton(MainMenuViewModel mainMenu, string name)
        {
            return mainMenu.ButtonParent.Find(name).GetComponent<LockableButton>();
        }

        // A prefab is an asset outside the scenes, with a label: kept under an inactive object that scene loads leave
        // alone, so that only its copies run.
        public static T Prefab<T>(string name) where T : Component
        {
            var asset = new GameObject(name + " (prefab)");
            // Inactive, so the template's components never run. DontDestroyOnLoad keeps it through
            // scene loads.
            asset.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(asset);
            var component = Child<T>(asset.transform, name);
            if (component.GetComponentInChildren<Text>(true) == null)
            {
                Child<Text>(component.transform, "Text");
            }
            return component;
        }

        // A list's layout group, a toggle group for its buttons, and the prefab of its widgets.
        public static ListConfig WidgetList<T>(Transform parent, string prefab) where T : Component
        {
            var layout = Child<GridLayoutGroup>(parent, "List");
            // Wired, so the toggle group lets all its toggles go off.
            Wire(layout.gameObject.AddComponent<ToggleGroup>());
            return new ListConfig { LayoutGroup = layout, Prefab = Prefab<T>(prefab).gameObject };
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            Wire(component);
            return component;
        }

        // Fills the unset references of a component of the game with child objects named after them, as the scene has
        // them wired; a selectable gets its label, a scroll rect its viewport and content, a toggle group lets its
        // toggles go off.
        public static void Wire(Component component)
        {
            var group = component as ToggleGroup;
            if (group != null)
            {
                group.allowSwitchOff = true;
            }
            if (component is Selectable && component.GetComponentInChildren<Text>(true) == null)
            {
                Child<Text>(component.transform, "Text");
            }
            var scrollRect = component as ScrollRect;
            if (scrollRect != null && scrollRect.content == null)
            {
                scrollRect.viewport = Child<RectTransform>(component.transform, "Viewport");
                scrollRect.content = Child<RectTransform>(scrollRect.viewport, "Content");
            }
            // Only the game's own components, from the assembly of ViewModel, get their fields
            // filled; the engine's are left as they are.
            if (component.GetType().Assembly != typeof(ViewModel).Assembly)
            {
                return;
            }
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // Skipped: fields that aren't components, abstract types that can't be added, view
                // models, DefaultSelectedElement, prefab fields, and fields already set.
                if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract || typeof(ViewModel).IsAssignableFrom(field.FieldType)
                    || field.Name == "DefaultSelectedElement" || field.Name.EndsWith("Prefab") || (Component)field.GetValue(component) != null)
                {
                    continue;
                }
                var go = new GameObject(field.Name, typeof(RectTransform));
                go.transform.SetParent(component.transform, false);
                var child = go.GetComponent(field.FieldType) ?? go.AddComponent(field.FieldType);
                // The child is wired in turn, so nested references are filled to any depth.
                Wire(child);
                field.SetValue(component, child);
            }
        }
    }
}
