using System;
using System.IO;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using UnityEngine;

namespace BlackMirror.Tests.Sequences
{
    // The game started as the player starts it, with a logic package of the test's own loaded through the manifest and
    // the loader, and the scene objects the test builds registered in the scene object map as a loaded scene's are.
    public class SequenceStage : IDisposable
    {
        /// <summary>
        /// A folder of its own for each stage, removed again in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bm-sequences-" + Guid.NewGuid().ToString("N"));
        private GameObject _gui;

        // data: writes what the test adds to a copy of the shipped data folder, which the game then starts from
        public SequenceStage(string assets, Action<string> data = null)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "test.manifest"), @"<manifest><package name=""sequences"" file=""sequences.xml""/></manifest>");
            File.WriteAllText(Path.Combine(_folder, "sequences.xml"), "<package name=\"sequences\">" + assets + "</package>");
            string dataFolder = null;
            if (data != null)
            {
                dataFolder = Path.Combine(_folder, "data");
                // Copied, so what the test writes never touches the shipped folder.
                Copy(GameStart.DataFolder, dataFolder);
                Directory.CreateDirectory(Path.Combine(dataFolder, "BlackMirror_Data"));
                data(dataFolder);
            }
            GameStart.Start(dataFolder);
        }

        public ActionSequencePlayer Player
        {
            get { return ServiceLocator.GetService<ActionSequencePlayer>(); }
        }

        public static string Sequence(string id, string actions)
        {
            // The actions go in CDATA, so their markup stays property text rather than part of the
            // package XML; they must not hold "]]>".
            return "<asset id=\"" + id + "\"><component type=\"SequenceComponent\"/><property name=\"Actions\"><![CDATA[<actions>" + actions + "</actions>]]></property></asset>";
        }

        // A view model of the GUI scene, which is engine content: built before the user interface manager loads the
        // GUI, it is found there as the scene's would be.
        public T AddViewModel<T>(string id) where T : ViewModel
        {
            // All view models of a stage share one GUI root.
            if (_gui == null)
            {
                _gui = new GameObject("GUIRoot");
            }
            var viewModel = new GameObject(id).AddComponent<T>();
            viewModel.id = id;
            viewModel.transform.SetParent(_gui.transform, false);
            return viewModel;
        }

        // Waits for the start's services, then loads the package.
        public void LoadLogic()
        {
            var sound = (IInitializable)ServiceLocator.GetService<GalsaNia.Audio.ISoundManager>();
            // The package is loaded only after the sound manager has initialized.
            Frames.Until(() => sound.IsInitialized);
            var loader = ServiceLocator.GetService<IAssetLoader>();
            loader.SetManifest(AssetManifestFactory.BuildFromXml(Path.Combine(_folder, "test.manifest")));
            var loading = loader.LoadAllPackages();
            Frames.Until(() => loading.IsDone);
        }

        // What the scene manager does once the scene is there: the scene object map finds its objects.
        public void IdentifySceneObjects()
        {
            // One frame first, so the objects built this frame have started before the map
            // rebuilds.
            Frames.Run(1);
            ServiceLocator.GetService<ISceneObjectMap>().Rebuild();
        }

        public int Play(string sequenceId)
        {
            var sequence = ServiceLocator.GetService<AssetPool>().GetComponentById<ISequenceComponent>(sequenceId);
            // Returns the id that AbortSequence takes.
            return Player.PlaySequence(sequence, -1, true);
        }

        public void Dispose()
        {
            // The player loop is reset before the folder is deleted.
            PlayerLoop.Reset();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Recursive copy; File.Copy fails on an existing file, so the target is expected to be
        /// fresh.
        /// </summary>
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
