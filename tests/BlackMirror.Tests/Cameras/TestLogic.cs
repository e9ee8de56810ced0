using System;
using System.IO;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;

namespace BlackMirror.Tests.Cameras
{
    // A test's location for the started game: its logic assets through the game's own loader, its scene objects
    // in the scene object map. The game control's own change of character and location needs the GUI scene's
    // fader and the location's scene, which are engine content and not shipped, so the tests announce the
    // changes with the messages the game control sends.
    public static class TestLogic
    {
        public static void Load(string package)
        {
            // Each load gets its own folder named by a new Guid, so runs never share files.
            var folder = Path.Combine(Path.GetTempPath(), "bm-logic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "test.manifest"), @"<manifest><package name=""test"" file=""test.xml""/></manifest>");
            File.WriteAllText(Path.Combine(folder, "test.xml"), package);
            var loader = ServiceLocator.GetService<IAssetLoader>();
            loader.SetManifest(AssetManifestFactory.BuildFromXml(Path.Combine(folder, "test.manifest")));
            var loading = loader.LoadAllPackages();
            // The folder is deleted only after loading is done, since the loader reads the files
            // while loading.
            Frames.Until(() => loading.IsDone);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The object is not in the scene object map until the map is rebuilt.
        /// </summary>
        public static SceneObjectIdentifier SceneObject(string assetId, Vector3 position)
        {
            var go = new GameObject(assetId);
            go.transform.position = position;
            var identifier = go.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            return identifier;
        }

        // The player character in the scene, with the scene's objects mapped, and the game control's change to it.
        public static SceneObjectIdentifier Player(string assetId, Vector3 position)
        {
            var go = new GameObject(assetId);
            go.transform.position = position;
            go.AddComponent<Animator>();
            go.AddComponent<CharacterAnimatorController>();
            go.AddComponent<CharacterMovementController>();
            var identifier = go.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            // One frame lets the added components start before the map is rebuilt and the change
            // is announced.
            Frames.Run(1);
            ServiceLocator.GetService<ISceneObjectMap>().Rebuild();
            var character = ServiceLocator.GetService<AssetPool>().GetComponentById<IContextReciever>(assetId);
            // A null old character announces this as the first player character. assetId must name
            // an IContextReciever asset in the loaded package.
            ServiceLocator.GetService<IMessageBus>().Publish(new PlayerCharacterChangedMessages(ServiceLocator.GetService<IGameControl>(), null, character));
            return identifier;
        }

        public static void EnterLocation(string oldId, string newId)
        {
            // newId must name an IContextProvider asset, and two frames let the listeners react to
            // the message.
            var context = ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>(newId);
            ServiceLocator.GetService<IMessageBus>().Publish(new CurrentContextChangedMessage(ServiceLocator.GetService<IGameControl>(), "location", oldId, context, string.Empty));
            Frames.Run(2);
        }
    }
}
