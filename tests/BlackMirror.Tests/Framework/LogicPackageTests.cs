/*
 * Writes a small asset package into a fresh temporary folder, boots the core with the default
 * asset loader and game control, loads the package, starts a game from its snapshot asset and
 * checks the contexts and character that result. It then plays the package's sequence and checks
 * that its fade reaches a ScreenFader image. The constructor resets the player loop and writes the
 * manifest and package files. Dispose resets the loop again and deletes the folder, so no loaded
 * state or files carry into another test.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Framework
{
    public class LogicPackageTests : IDisposable
    {
        /// <summary>
        /// The snapshot names loc_hall as its context and chr_david as its active player, so the
        /// assertions below follow from these properties. The sequence's Actions property is XML
        /// escaped inside XML: it holds one Fade action that fades out over 0.5 seconds.
        /// </summary>
        private const string Package = @"<package name=""test"">
  <asset id=""loc_hall""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">loc_hall</property><property name=""ActivePlayer"">chr_david</property></asset>
  <asset id=""seq_intro""><component type=""SequenceComponent""/><property name=""Actions"">&lt;actions&gt;&lt;action type=""Fade"" FadeOut=""true"" FadeTime=""0.5""/&gt;&lt;/actions&gt;</property></asset>
</package>";

        /// <summary>
        /// xUnit creates a new instance for each test, and the GUID gives each instance its own
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bm-logic-" + Guid.NewGuid().ToString("N"));

        public LogicPackageTests()
        {
            PlayerLoop.Reset();
            Directory.CreateDirectory(_folder);
            // The manifest points package "test" at test.xml, which the next line writes into the
            // same folder.
            File.WriteAllText(Path.Combine(_folder, "test.manifest"), @"<manifest><package name=""test"" file=""test.xml""/></manifest>");
            File.WriteAllText(Path.Combine(_folder, "test.xml"), Package);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PackageLoadsAGameStartsFromItsSnapshotAndItsSequencePlaysThroughTheUnityAction()
        {
            var root = GameCoreRoot.Create(new TestPlugin(services =>
            {
                services.RegisterSingleton<IAssetLoader, DefaultAssetLoader>(string.Empty);
                services.RegisterSingleton<IGameControl, DefaultGameControl>(string.Empty);
            }));
            root.Initialize();
            var loader = ServiceLocator.GetService<IAssetLoader>();
            var pool = ServiceLocator.GetService<AssetPool>();
            var game = ServiceLocator.GetService<IGameControl>();
            var player = ServiceLocator.GetService<ActionSequencePlayer>();

            loader.SetManifest(AssetManifestFactory.BuildFromXml(Path.Combine(_folder, "test.manifest")));
            var loading = loader.LoadAllPackages();
            // Loading runs over frames, so frames are pumped until the returned operation reports
            // done before the pool is asked for the snapshot.
            Frames.Until(() => loading.IsDone);
            var start = game.StartGame(pool.GetComponentById<IGameSnapshotProviderComponent>("snap_new"));
            Frames.Until(() => start.IsDone);

            // The current contexts come from the snapshot's Contexts property and the current
            // character from its ActivePlayer property.
            Assert.Equal(new[] { "loc_hall" }, game.CurrentContexts.Select(c => c.Owner.Id));
            Assert.Equal("chr_david", game.CurrentCharacter.Owner.Id);

            // The fade action needs a ScreenFader with a full-screen image. The image starts
            // clear, so ending black can only come from the fade out.
            var fader = new GameObject("Fader").AddComponent<ScreenFader>();
            fader.FullScreenImage = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
            fader.FullScreenImage.color = Color.clear;
            player.PlaySequence(pool.GetComponentById<ISequenceComponent>("seq_intro"), -1, true);
            // Frames run until the main sequence has an active action, which must be the single
            // engine-side action built from the Fade entry.
            Frames.Until(() => player.PlayingMainSequence != null && player.PlayingMainSequence.ActiveActions.Any());
            Assert.IsType<UnityFadeAction>(player.PlayingMainSequence.ActiveActions.Single());
            Frames.Until(() => !player.IsActive);

            // Once the player is idle, the finished fade out has left the image black.
            Assert.Equal(Color.black, fader.FullScreenImage.color);
        }
    }
}
