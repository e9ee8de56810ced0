using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Entities;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BlackMirror.Tests.Characters
{
    // The game started on a copy of the shipped game data, with the resource packages a test writes, and the scene objects it builds.
    public class CharacterGame : IDisposable
    {
        /// <summary>
        /// Each instance gets its own temporary folder, so tests never share written game data.
        /// Dispose deletes it.
        /// </summary>
        private readonly string _gameData = Path.Combine(Path.GetTempPath(), "bm-gamedata-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _packages = new List<string>();

        public CharacterGame()
        {
            // The shipped data is copied so that tests can overwrite root files such as the
            // manifest or ContainerNodes.xml without touching the original.
            var shipped = Path.Combine(GameStart.DataFolder, "gamedata");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(_gameData, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public string GameDataFolder
        {
            get { return _gameData; }
        }

        // A file of a resource package; the package is listed in the manifest and requested once the game has started.
        public void AddPackageFile(string package, string path, string text)
        {
            // Package files go under "test/<package>/".
            var file = Path.Combine(_gameData, "test", package, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            // A package appears once in the manifest, however many files are added to it.
            if (!_packages.Contains(package))
            {
                _packages.Add(package);
            }
        }

        public void Start()
        {
            // Every package uses the single "test" budget, has no dependencies and is not loaded
            // on boot. Start therefore requests each one explicitly.
            var packages = string.Join(",", _packages.Select(p => "{\"Name\":\"" + p + "\",\"BaseFolder\":\"\",\"BudgetName\":\"test\",\"AllowedDependencies\":[],\"LoadOnBoot\":false}"));
            // This overwrites the copied manifest. Packages added after Start are not listed in
            // it.
            File.WriteAllText(Path.Combine(_gameData, "root", "resources_manifest.asset"),
                "{\"m_Script\":\"GalsaNia.BlackMirror.ResourceSystem.ResourceManifest\",\"Budgets\":[{\"Name\":\"test\",\"TypeBudgets\":[],\"Usage\":0}],"
                + "\"Packages\":[" + packages + "],\"Scenes\":[],\"ScenePackages\":[]}");
            // The override must come before GameStart.Start, or the game reads the shipped data
            // instead of this copy.
            PathUtil.OverrideGameDataPath(_gameData);
            GameStart.Start();
            var entities = (IInitializable)ServiceLocator.GetService<IEntityDatabase>();
            // Packages are requested only after the entity database reports that it is
            // initialized.
            Frames.Until(() => entities.IsInitialized);
            var resources = ServiceLocator.GetService<IResourcePackageManager>();
            foreach (var package in _packages)
            {
                resources.RequestPackage(package, "test");
            }
            // This blocks until every listed package has loaded.
            Frames.Until(() => _packages.All(resources.IsPackageLoaded));
        }

        // Loads a logic package the way the game loads its manifest's packages.
        public void LoadLogic(string packageXml)
        {
            var manifest = Path.Combine(_gameData, "logic.manifest");
            // Each call rewrites the same manifest and logic.xml, so only the most recent logic
            // package is loaded.
            File.WriteAllText(manifest, "<manifest><package name=\"test\" file=\"logic.xml\"/></manifest>");
            File.WriteAllText(Path.Combine(_gameData, "logic.xml"), packageXml);
            var loader = ServiceLocator.GetService<IAssetLoader>();
            loader.SetManifest(AssetManifestFactory.BuildFromXml(manifest));
            var loading = loader.LoadAllPackages();
            Frames.Until(() => loading.IsDone);
        }

        // The parts of the GUI scene that the characters meet: the event system and the input footer, after which the user interface
        // manager initializes the ingame input.
        public void AddGui()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var footer = new GameObject("InputFooter", typeof(RectTransform)).AddComponent<InputFooter>();
            footer.FooterElementParent = (RectTransform)footer.transform;
            Frames.Run(1);
            ServiceLocator.GetService<IIngameInputManager>().Initialize();
        }

        // A location's camera director, made the current one.
        public void AddCamera(string locationId, Quaternion rotation)
        {
            var director = new GameObject("camera_" + locationId);
            // The director is built while inactive, so its components awake only after the
            // location id and the camera child are in place.
            director.SetActive(false);
            director.AddComponent<CameraDirector>().LocationIds.Add(locationId);
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.parent = director.transform;
            camera.transform.rotation = rotation;
            director.SetActive(true);
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector(locationId);
        }

        // A scene object as a scene holds it: its identifier and components, known to the scene object map.
        public SceneObjectIdentifier AddSceneObject(string assetId, Vector3 position, params Type[] components)
        {
            var identifier = new GameObject(assetId).AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            identifier.transform.position = position;
            foreach (var type in components)
            {
                identifier.gameObject.AddComponent(type);
            }
            // The identifier enters the map only after its components and position are set.
            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(identifier);
            return identifier;
        }

        // A character as its prefab is built: animator with the locomotion controller, animation player and controller,
        // movement, the stand-in for the clips' root motion, and its identifier known to the scene object map.
        public SceneObjectIdentifier AddCharacter(string assetId, Vector3 position, params Type[] more)
        {
            var character = new GameObject(assetId);
            // The components are added while the object is inactive, so none of them awakes before
            // all are present and AssetId is set. That happens at SetActive(true).
            character.SetActive(false);
            character.transform.position = position;
            var animator = character.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController("Character",
                new[] { new AnimationClip("Default Motion", 1f) },
                new[] { Float("move_Y"), Float("direction"), Float("move_X"), Float("SpecialBlend") });
            character.AddComponent<CharacterAnimatorController>();
            character.AddComponent<AutoAnimationController>().actorNames = assetId;
            var identifier = character.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            character.AddComponent<CharacterMovementController>();
            character.AddComponent<LocomotionRootMotion>();
            foreach (var type in more)
            {
                character.AddComponent(type);
            }
            character.SetActive(true);
            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(identifier);
            return identifier;
        }

        private static AnimatorControllerParameter Float(string name)
        {
            return new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Float };
        }

        public void Dispose()
        {
            // The player loop is reset and the path override cleared before the folder is deleted.
            PlayerLoop.Reset();
            PathUtil.OverrideGameDataPath(null);
            Directory.Delete(_gameData, true);
        }
    }
}
