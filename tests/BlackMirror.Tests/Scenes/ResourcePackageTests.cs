/*
 * Exercises the resource package manager on three packages: one loaded on boot, one spawn package
 * and one scene package. The constructor writes the manifest and one text asset per package at
 * gamedata/<budget>/<package>/<base folder>, lowercased where the manifest names them, before each
 * test starts the game. Requests and releases carry a requester name. The tests check that a
 * package stays while any requester or a loaded scene holds it, and that a scene whose dependency
 * is missing still loads with the rest.
 */
using System;
using System.IO;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class ResourcePackageTests : IDisposable
    {
        /// <summary>
        /// Characters has LoadOnBoot; Props and Hall load only when requested.
        /// </summary>
        private const string Manifest = @"{
  ""m_Script"": ""GalsaNia.BlackMirror.ResourceSystem.ResourceManifest"",
  ""Budgets"": [], ""Scenes"": [], ""ScenePackages"": [],
  ""Packages"": [
    { ""Name"": ""Characters"", ""BaseFolder"": ""Assets/Characters"", ""BudgetName"": ""Spawn"", ""LoadOnBoot"": true },
    { ""Name"": ""Props"", ""BaseFolder"": ""Assets/Props"", ""BudgetName"": ""Spawn"" },
    { ""Name"": ""Hall"", ""BaseFolder"": ""Assets/Scenes/Hall"", ""BudgetName"": ""Scene"" }
  ]
}";

        private readonly SceneData _data = new SceneData();

        public ResourcePackageTests()
        {
            _data.Write("gamedata/root/resources_manifest.asset", Manifest);
            _data.Write("gamedata/spawn/characters/Assets/Characters/david.txt", "David");
            _data.Write("gamedata/spawn/props/Assets/Props/note.txt", "A note");
            _data.Write("gamedata/scene/hall/Assets/Scenes/Hall/hall.txt", "Hall");
        }

        public void Dispose()
        {
            _data.Dispose();
        }

        [Fact]
        public void BootPackagesLoadAndPackagesStayWhileARequesterHoldsThemOrTheirScene()
        {
            _data.Write("gamedata/dependencies.xml", @"<dependencies><scene name=""loc_hall""><package>Hall</package></scene></dependencies>");
            // The scene needs only its folder under gamedata/scenes.
            Directory.CreateDirectory(Path.Combine(_data.Folder, "gamedata/scenes/loc_hall"));

            _data.Start();
            var resources = ServiceLocator.GetService<IResourcePackageManager>();

            var props = resources.RequestPackage("Props", "inventory");
            // A second requester, with the package name in lower case: both count for Props, so
            // releasing "inventory" alone leaves it loaded, and releasing this one unloads it.
            resources.RequestPackage("props", "logic_representation obj_note");
            Frames.Until(() => props.IsDone);
            var note = resources.GetAsset<TextAsset>("Props", "note.txt").text;
            resources.ReleasePackage("Props", "inventory");
            var propsHeldByOne = resources.IsPackageLoaded("Props");
            resources.ReleasePackage("Props", "logic_representation obj_note");
            // Requesting the scene also loads Hall, its dependency in dependencies.xml, and
            // releasing the scene is expected to unload Hall with it.
            var scene = resources.RequestScene("loc_hall", "active_scene");
            Frames.Until(() => scene.IsDone);
            var hallWithItsScene = resources.IsSceneLoaded("loc_hall") && resources.IsPackageLoaded("Hall");
            resources.ReleaseScene("loc_hall", "active_scene");

            Assert.True(resources.IsPackageLoaded("Characters"));
            Assert.Equal("David", resources.GetAsset<TextAsset>("Characters", "david.txt").text);
            // context_mapping is a global asset expected from the shipped data.
            Assert.NotNull(resources.GetGlobalAsset<ContextResourceConfig>("context_mapping"));
            Assert.Equal("A note", note);
            Assert.True(propsHeldByOne);
            Assert.False(resources.IsPackageLoaded("Props"));
            Assert.True(hallWithItsScene);
            Assert.False(resources.IsSceneLoaded("loc_hall"));
            Assert.False(resources.IsPackageLoaded("Hall"));
            // No missing bundle and no release of something not loaded may be logged.
            Assert.DoesNotContain(GameStart.Log, l => l.Contains("does not exist") || l.Contains("was not loaded"));
        }

        [Fact]
        public void SceneLoadsWithTheDependenciesThatExistWhenOneIsMissing()
        {
            // Cellar has no entry in the manifest, while Hall does.
            _data.Write("gamedata/dependencies.xml", @"<dependencies><scene name=""loc_cellar""><package>Cellar</package><package>Hall</package></scene></dependencies>");
            Directory.CreateDirectory(Path.Combine(_data.Folder, "gamedata/scenes/loc_cellar"));
            _data.Start();
            var resources = ServiceLocator.GetService<IResourcePackageManager>();

            var scene = resources.RequestScene("loc_cellar", "active_scene");
            Frames.Until(() => scene.IsDone);

            Assert.True(resources.IsSceneLoaded("loc_cellar"));
            Assert.True(resources.IsPackageLoaded("Hall"));
            // The missing package is reported by its lowercased name.
            Assert.Contains("The requested Bundle 'cellar' does not exist!", GameStart.Log);
        }
    }
}
