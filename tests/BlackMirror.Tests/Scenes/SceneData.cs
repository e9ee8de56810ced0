using System;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using UnityEngine;
using UnityEngine.UI;

namespace BlackMirror.Tests.Scenes
{
    // A copy of the shipped data folder with what a test adds: bundles, prefabs built in code and logic.
    public sealed class SceneData : IDisposable
    {
        /// <summary>
        /// A folder of its own for each instance, so tests never see each other's files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "bm-data-" + Guid.NewGuid().ToString("N"));

        public SceneData()
        {
            // The shipped data is copied, so that writes only change the copy.
            foreach (var file in Directory.GetFiles(GameStart.DataFolder, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(Folder, Path.GetRelativePath(GameStart.DataFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public void Write(string path, string text)
        {
            var file = Path.Combine(Folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        // The prefab goes into the bundle folder; the object built for it leaves the world.
        public void SavePrefab(string path, GameObject prefab)
        {
            AssetFiles.SavePrefab(prefab, Path.Combine(Folder, path));
            // Destroyed at once, so the object built for the prefab isn't found in the world next
            // to the prefab's copies.
            UnityEngine.Object.DestroyImmediate(prefab);
        }

        // Starts the game on this folder and waits for the services of the start, all but the user interface,
        // which waits for the GUI scene.
        public void Start()
        {
            GameStart.Start(Folder);
            // The services are listed once, at start. Without the user interface manager left out,
            // the wait would never end in a test without a GUI.
            var services = ((ServiceManager)ServiceLocator.Instance).CreateServicesToLoad().OfType<IInitializable>()
                .Where(s => !(s is UserInterfaceManager)).ToList();
            Frames.Until(() => services.All(s => s.IsInitialized));
        }

        // Loads the logic as GameRoot does once the GUI is there; the folder's core.xml holds the test's package.
        public void LoadLogic()
        {
            var loader = ServiceLocator.GetService<IAssetLoader>();
            loader.SetManifest(AssetManifestFactory.BuildFromXml(PathUtil.Combine(PathUtil.GetLogicPath(), "BlackMirror.manifest")));
            var loading = loader.LoadAllPackages();
            Frames.Until(() => loading.IsDone);
        }

        // The screen fader of the GUI scene, which isn't shipped; a change of context fades through it.
        public static Image AddScreenFader()
        {
            var fader = new GameObject("Fader").AddComponent<ScreenFader>();
            // An Image needs a RectTransform, so it is given one from the start.
            fader.FullScreenImage = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
            fader.FullScreenImage.color = Color.clear;
            return fader.FullScreenImage;
        }

        public void Dispose()
        {
            // The player loop is reset before the folder goes away, so that the next test begins
            // without this game's updates.
            PlayerLoop.Reset();
            Directory.Delete(Folder, true);
        }
    }
}
