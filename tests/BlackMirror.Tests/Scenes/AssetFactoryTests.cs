/*
 * Runs one character asset through a spawn, a rebuild from a save and its destruction, and checks
 * where its scene representation stood each time and when its resource package was loaded. The
 * manifest and logic are written into a SceneData copy and the prefab is saved into the Characters
 * bundle folder before the game starts and loads its logic, so both exist when the game starts.
 * Each asynchronous step is waited out on its IsDone. Results are kept in locals, and all
 * assertions run at the end.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class AssetFactoryTests : IDisposable
    {
        /// <summary>
        /// Characters is under the Spawn budget with base folder Assets/Characters, so the prefab
        /// path below is gamedata/spawn/characters followed by that base folder.
        /// </summary>
        private const string Manifest = @"{
  ""m_Script"": ""GalsaNia.BlackMirror.ResourceSystem.ResourceManifest"",
  ""Budgets"": [], ""Scenes"": [], ""ScenePackages"": [],
  ""Packages"": [ { ""Name"": ""Characters"", ""BaseFolder"": ""Assets/Characters"", ""BudgetName"": ""Spawn"" } ]
}";

        /// <summary>
        /// chr_david's ContextReciever component is what GetComponentById&lt;IContextReciever&gt;
        /// returns below; PackageName and PrefabName point at the saved david prefab.
        /// </summary>
        private const string Logic = @"<package name=""core"">
  <asset id=""chr_david"">
    <component type=""SceneRepresentationComponent""/><component type=""ContextReciever""/>
    <property name=""PackageName"">Characters</property><property name=""PrefabName"">david</property>
  </asset>
</package>";

        private readonly SceneData _data = new SceneData();

        public void Dispose()
        {
            _data.Dispose();
        }

        [Fact]
        public void CharacterIsSpawnedAtItsSpawnPositionRebuiltAtItsSavedPositionAndDestroyed()
        {
            _data.Write("gamedata/root/resources_manifest.asset", Manifest);
            _data.Write("logic/core.xml", Logic);
            _data.SavePrefab("gamedata/spawn/characters/Assets/Characters/david.prefab", new GameObject("david"));
            _data.Start();
            _data.LoadLogic();
            // The spawn position admits only chr_david, and the first spawn is expected at its (3,
            // 0, 4).
            var spawn = new GameObject("spawn_david").AddComponent<SpawnPosition>();
            spawn.AllowedIds = new[] { "chr_david" };
            spawn.transform.position = new Vector3(3f, 0f, 4f);
            var game = (DefaultGameControl)ServiceLocator.GetService<IGameControl>();
            var map = ServiceLocator.GetService<ISceneObjectMap>();
            var resources = ServiceLocator.GetService<IResourcePackageManager>();
            var david = ServiceLocator.GetService<AssetPool>().GetComponentById<IContextReciever>("chr_david");

            // With an empty save name the character is placed at its spawn position.
            var spawning = game.SetCurrentCharacter(david, string.Empty, true);
            Frames.Until(() => spawning.IsDone);
            var spawned = map.GetAssetRepresentation("chr_david");
            var spawnedAt = spawned.transform.position;
            // The representation is moved away from the spawn point so that the rebuild from
            // "savegame" can be told apart: the test expects (7, 0, 1), not (3, 0, 4).
            spawned.transform.position = new Vector3(7f, 0f, 1f);
            Frames.Run(1);
            var rebuilding = game.SetCurrentCharacter(david, "savegame", true);
            Frames.Until(() => rebuilding.IsDone);
            var rebuilt = map.GetAssetRepresentation("chr_david");
            var rebuiltAt = rebuilt.transform.position;
            // Read before the destruction, because the package is expected to be unloaded once the
            // representation is gone.
            var packageWhileSpawned = resources.IsPackageLoaded("Characters");
            var destroying = ServiceLocator.GetService<IAssetFactory>().DestroyLogicRepresentation(david.Owner);
            Frames.Until(() => destroying.IsDone);
            // Unity destroys objects at the end of the frame, so one more frame lets the == null
            // checks, which are true for destroyed objects, hold.
            Frames.Run(1);

            Assert.Equal(new Vector3(3f, 0f, 4f), spawnedAt);
            Assert.True(spawned == null);
            Assert.Equal(new Vector3(7f, 0f, 1f), rebuiltAt);
            Assert.True(packageWhileSpawned);
            Assert.True(rebuilt == null);
            Assert.Null(map.GetAssetRepresentation("chr_david"));
            Assert.False(resources.IsPackageLoaded("Characters"));
        }
    }
}
