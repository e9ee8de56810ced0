/*
 * Plays from a snapshot into the hall and checks the whole change of context. It then leaves for
 * the cellar and comes back, checking that scene objects keep their state. Start writes the logic,
 * the manifest, the scene dependencies, a Hall bundle file and empty scene files, saves a player
 * prefab, opens the GUI and hooks OnSceneLoaded, which builds three identified objects each time
 * the hall loads. A second visit therefore meets newly made objects, so the restored visibility,
 * rotation and attachment must come from the game. Dispose unhooks the static handler before the
 * data is torn down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BlackMirror.Tests.Screens;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace BlackMirror.Tests.Scenes
{
    public class ContextChangeTests : IDisposable
    {
        /// <summary>
        /// snap_hall names one context per layer (chapter, light, location) and chr_david as active
        /// player; the first test expects the contexts applied in that order.
        /// </summary>
        private const string Logic = @"<package name=""core"">
  <asset id=""chp_c01_intro""><component type=""ContextProvider""/><property name=""Layer"">chapter</property></asset>
  <asset id=""lgt_day""><component type=""ContextProvider""/><property name=""Layer"">light</property><property name=""AdditionalResourcePostfix"">day</property></asset>
  <asset id=""loc_hall""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
  <asset id=""loc_cellar""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
  <asset id=""obj_table""><component type=""SceneRepresentationComponent""/></asset>
  <asset id=""obj_chest""><component type=""SceneRepresentationComponent""/></asset>
  <asset id=""obj_key""><component type=""SceneRepresentationComponent""/></asset>
  <asset id=""chr_david""><component type=""SceneRepresentationComponent""/><component type=""ContextReciever""/>
    <property name=""PackageName"">Characters</property><property name=""PrefabName"">david</property></asset>
  <asset id=""snap_hall""><component type=""GameSnapshotProvider""/><property name=""Contexts"">chp_c01_intro,lgt_day,loc_hall</property><property name=""ActivePlayer"">chr_david</property></asset>
</package>";

        // The hall's scene bundle needs the package Hall; the player is spawned from the package Characters.
        private const string Manifest = @"{
  ""m_Script"": ""GalsaNia.BlackMirror.ResourceSystem.ResourceManifest"",
  ""Budgets"": [], ""Scenes"": [], ""ScenePackages"": [],
  ""Packages"": [ { ""Name"": ""Hall"", ""BaseFolder"": ""Assets/Scenes/Hall"", ""BudgetName"": ""Scene"" },
    { ""Name"": ""Characters"", ""BaseFolder"": ""Assets/Characters"", ""BudgetName"": ""Spawn"" } ]
}";

        private readonly SceneData _data = new SceneData();
        /// <summary>
        /// Set by Start; the first test reads its Root to find the screen fader.
        /// </summary>
        private Gui _gui;

        public void Dispose()
        {
            // sceneLoaded is a static event, so without this the handler would outlive the test
            // and fire in later ones.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            _data.Dispose();
        }

        // The game started with the GUI on the data with the locations' scene bundles and the player's prefab; the
        // locations' scenes are engine content: empty ones are registered, and the hall's objects are put in on its load.
        private void Start()
        {
            _data.Write("logic/core.xml", Logic);
            _data.Write("gamedata/root/resources_manifest.asset", Manifest);
            // Only loc_hall depends on a package, Hall; loc_cellar loads with no package.
            _data.Write("gamedata/dependencies.xml", @"<dependencies><scene name=""loc_hall""><package>Hall</package></scene></dependencies>");
            // Gives the Hall package a file in its folder, gamedata/scene/hall plus the package's
            // base folder.
            _data.Write("gamedata/scene/hall/Assets/Scenes/Hall/hall.txt", "Hall");
            _data.Write("gamedata/scenes/loc_hall/loc_hall.unity", string.Empty);
            _data.Write("gamedata/scenes/loc_cellar/loc_cellar.unity", string.Empty);
            var david = new GameObject("david");
            // The player prefab gets an animator and the character's animation and movement
            // controllers; SavePrefab then destroys this object.
            david.AddComponent<Animator>();
            david.AddComponent<CharacterAnimatorController>();
            david.AddComponent<CharacterMovementController>();
            _data.SavePrefab("gamedata/spawn/characters/Assets/Characters/david.prefab", david);
            // Passing this test's data makes the GUI start on it, with the cutscene camera system
            // saved into it, instead of on the shared shipped copy.
            _gui = new Gui(null, false, Gui.WithCutsceneCameraSystem(_data));
            _gui.Open();
            SceneManager.EmptyScenes.Add("loc_hall");
            SceneManager.EmptyScenes.Add("loc_cellar");
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Every scene load arrives here, including the main menu's and the cellar's; only the
            // hall gets objects.
            if (!scene.Equals(SceneManager.GetSceneByName("loc_hall")))
            {
                return;
            }
            // The table stands at (2, 0, 0) with a slot one unit above it, where the second test
            // attaches the key.
            var table = Add("obj_table", new Vector3(2f, 0f, 0f));
            var slot = new GameObject("slot").transform;
            slot.SetParent(table.transform);
            slot.localPosition = Vector3.up;
            var chest = Add("obj_chest", Vector3.zero);
            // The renderer lets the second test see that hiding the chest also stops its
            // rendering.
            chest.gameObject.AddComponent<Renderer>();
            var lid = new GameObject("lid").transform;
            lid.SetParent(chest.transform);
            // The lid is registered under the name "lid", the same name its rotation is stored
            // under.
            chest.SubObjects.Add(new SceneObjectIdentifier.SubObject { Name = "lid", Transform = lid });
            Add("obj_key", new Vector3(-3f, 0f, 0f));
        }

        private static SceneObjectIdentifier Add(string assetId, Vector3 position)
        {
            var go = new GameObject(assetId);
            go.transform.position = position;
            var identifier = go.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            return identifier;
        }

        private static void ChangeLocation(string locationId)
        {
            var context = ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>(locationId);
            var change = ((DefaultGameControl)ServiceLocator.GetService<IGameControl>()).SetCurrentContext(context);
            // Waits for the whole change, since nothing else marks its end here.
            Frames.Until(() => change.IsDone);
        }

        [Fact]
        public void ChangeOfLocationSetsRichPresenceFadesLoadsTheScenesAndPackagesMapsTheSceneObjectsAndUnblocksInteraction()
        {
            Start();
            var game = ServiceLocator.GetService<IGameControl>();
            var changes = new List<string>();
            var blockedWhileChanging = false;
            ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangingMessage>(m =>
            {
                changes.Add(m.NewContextId);
                // Overwritten at every changing message, so it records whether interaction was
                // blocked at the last one.
                blockedWhileChanging = !game.MayInteract();
            });
            ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangedMessage>(m => changes.Add("changed " + m.NewContextId));

            // Play returns once the menu reaches Ingame, by which point all three contexts are
            // expected to be applied.
            _gui.Play("snap_hall");
            var resources = ServiceLocator.GetService<IResourcePackageManager>();

            // The chapter context chp_c01_intro is expected to log this rich presence line.
            Assert.Contains("[kAPT] Rich presence: chapter_1", GameStart.Log);
            Assert.Equal(new[] { "chp_c01_intro", "lgt_day", "loc_hall", "changed chp_c01_intro", "changed lgt_day", "changed loc_hall" }, changes);
            Assert.Equal(new[] { "chp_c01_intro", "lgt_day", "loc_hall" }, game.CurrentContexts.Select(c => c.Owner.Id));
            Assert.Equal(SceneManager.GetSceneByName("loc_hall"), SceneManager.GetActiveScene());
            Assert.True(resources.IsSceneLoaded("loc_hall"));
            Assert.True(resources.IsPackageLoaded("Hall"));
            Assert.NotNull(ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation("obj_table"));
            // A clear fader image means the fade has come fully back out.
            Assert.Equal(Color.clear, _gui.Root.GetComponentInChildren<ScreenFader>().FullScreenImage.color);
            Assert.True(blockedWhileChanging);
            Assert.True(game.MayInteract());
        }

        [Fact]
        public void VisibilityRotationAndAttachmentAreRestoredWhenTheLocationIsEnteredAgain()
        {
            Start();
            _gui.Play("snap_hall");
            var map = ServiceLocator.GetService<ISceneObjectMap>();
            // Open means 90 degrees around the Y axis.
            var open = Quaternion.Euler(0f, 90f, 0f);
            var chest = map.GetAssetRepresentation("obj_chest");
            chest.SetVisible(false);
            chest.SubObjects[0].Transform.localRotation = open;
            // Set on the transform and also stored in the chest's persistence under the
            // sub-object's name.
            chest.Persistance.StoreSubobjectLocalRotation("lid", open);
            // The key goes into the table's slot, one unit above the table.
            map.GetAssetRepresentation("obj_key").AttachTo(map.GetAssetRepresentation("obj_table").transform.Find("slot"));

            ChangeLocation("loc_cellar");
            // Read while the cellar is the location: the hall's objects are expected to be gone
            // from the map.
            var inCellar = map.GetAssetRepresentation("obj_chest");
            ChangeLocation("loc_hall");
            // Moving the new table checks the attachment: the slot is now (5, 0, 5) plus up, so a
            // key at (5, 1, 5) was attached again rather than left at its old (2, 1, 0).
            map.GetAssetRepresentation("obj_table").transform.position = new Vector3(5f, 0f, 5f);
            Frames.Run(1);

            chest = map.GetAssetRepresentation("obj_chest");
            Assert.Null(inCellar);
            Assert.False(chest.IsVisible);
            Assert.False(chest.GetComponent<Renderer>().enabled);
            Assert.Equal(open, chest.SubObjects[0].Transform.localRotation);
            Assert.Equal(new Vector3(5f, 1f, 5f), map.GetAssetRepresentation("obj_key").transform.position);
        }
    }
}
