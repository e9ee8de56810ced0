/*
 * Checks picking in three settings. A director camera focuses the hotspot nearest the screen
 * centre. The player character focuses the in-reach hotspot that lies most straight ahead. The
 * inventory viewer focuses a hotspot whose marker is clicked. Each test loads interaction assets,
 * places scene objects, and reads the picking provider's candidates and focus, sorting ids first
 * so their order is not tested. The views run each frame through the update provider, and their
 * marker parent and interaction list show which hotspots got markers and which commands are
 * listed.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class PickingTests : IDisposable
    {
        /// <summary>
        /// The lamp has two interactions: look, which has a text asset, and use, which has none.
        /// chr_david serves as the player character in the reach test.
        /// </summary>
        private const string Package = @"<package name=""test"">
  <asset id=""obj_lamp""><component type=""InteractionComponent""/><component type=""ContextReciever""/>
    <property name=""Interactions"">look,use</property><property name=""Interaction.look.Text"">txt_lamp_look</property></asset>
  <asset id=""txt_lamp_look""><component type=""TextComponent""/><property name=""Content"">Look at the lamp</property></asset>
  <asset id=""obj_book""><component type=""InteractionComponent""/><component type=""ContextReciever""/><property name=""Interactions"">take</property></asset>
  <asset id=""obj_door""><component type=""InteractionComponent""/><component type=""ContextReciever""/><property name=""Interactions"">open</property></asset>
  <asset id=""obj_vase""><component type=""InteractionComponent""/><component type=""ContextReciever""/><property name=""Interactions"">take</property></asset>
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
</package>";

        private const string InventoryPackage = @"<package name=""test"">
  <asset id=""itm_letter""><component type=""InventoryAssetComponent""/><property name=""Hotspots"">hsp_letter_seal,hsp_letter_text</property></asset>
  <asset id=""hsp_letter_seal""><component type=""InteractionComponent""/><property name=""Interactions"">break</property></asset>
  <asset id=""hsp_letter_text""><component type=""InteractionComponent""/><property name=""Interactions"">read</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        // The hotspot marker prefab of the view models; the inventory's markers are clicked.
        private static GameObject HotspotPrefab()
        {
            var hotspot = new GameObject("Hotspot");
            var point = hotspot.AddComponent<InteractionPoint>();
            point.Root = hotspot;
            point.Image = hotspot.AddComponent<Image>();
            // The Button supplies the onClick that the inventory test invokes to pick a hotspot.
            hotspot.AddComponent<Button>();
            return hotspot;
        }

        // The interaction list of the view models, with its element prefab.
        private static InteractionList InteractionList()
        {
            var element = new GameObject("Element");
            var widget = element.AddComponent<InteractionListElementWidget>();
            widget.ContentLabel = element.AddComponent<Text>();
            widget.ActionImage = new GameObject("Action").AddComponent<Image>();
            widget.ActionImage.transform.SetParent(element.transform, false);
            widget.TimePressedImage = new GameObject("TimePressed").AddComponent<Image>();
            widget.TimePressedImage.transform.SetParent(element.transform, false);
            widget.MouseControlButton = element.AddComponent<Button>();
            widget.Animator = element.AddComponent<Animator>();

            var listObject = new GameObject("InteractionList");
            var list = listObject.AddComponent<RectTransform>().gameObject.AddComponent<InteractionList>();
            list.Root = listObject;
            list.InteractionListElementPrefab = widget;
            list.InteractionListElementParent = new GameObject("Elements").AddComponent<RectTransform>();
            return list;
        }

        [Fact]
        public void TheCameraFocusesTheHotspotNearestTheScreenCentreAndListsItsInteractions()
        {
            GameStart.Start();
            TestLogic.Load(Package);
            var director = CameraScene.Director("cam_desk", PickingType.Camera);
            director.CameraOverride.transform.position = new Vector3(0f, 0f, -5f);
            // The lamp at x 0.1 sits nearer the screen centre than the book at 1.5, and the door
            // at x 20 is left out of the candidates altogether.
            TestLogic.SceneObject("obj_lamp", new Vector3(0.1f, 0f, 0f));
            TestLogic.SceneObject("obj_book", new Vector3(1.5f, 0f, 0f));
            TestLogic.SceneObject("obj_door", new Vector3(20f, 0f, 0f));
            ServiceLocator.GetService<ISceneObjectMap>().Rebuild();
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector("cam_desk");
            // The handler returns the handled flag it receives, so input results pass through
            // unchanged.
            var view = new IngamePickingView(IngameGui.IngameInput().IngameInteraction, (action, state, handled) => handled)
            {
                InteractionPointParent = new GameObject("Hotspots").transform,
                InteractionPointPrefab = HotspotPrefab(),
                InteractionList = InteractionList()
            };
            // Because the view is registered with the update provider, Frames.Run drives it
            // together with picking.
            ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(view.Update);

            Frames.Run(2);

            var picking = ServiceLocator.GetService<IPickingControl>().CurrentPickingProvider;
            Assert.Equal(new[] { "obj_book", "obj_lamp" }, picking.Candidates.Select(c => c.AssetId).OrderBy(id => id));
            Assert.Equal("obj_lamp", picking.Focus.AssetId);
            Assert.Equal(new[] { "obj_book", "obj_lamp" }, view.InteractionPointParent.GetComponentsInChildren<InteractionPoint>().Select(p => p.SceneObject.AssetId).OrderBy(id => id));
            var elements = view.InteractionList.Elements;
            // Interactions map to buttons in listed order, look to ChoiceA and use to ChoiceX.
            // Look's label comes from txt_lamp_look, while use has no text asset and shows its
            // command name.
            Assert.Equal(new[] { InputAction.ChoiceA, InputAction.ChoiceX }, elements.Select(e => e.Action));
            Assert.Equal(new[] { "look", "use" }, elements.Select(e => e.Command));
            Assert.Equal(new[] { "Look at the lamp", "use" }, elements.Select(e => e.Widget.ContentLabel.text));
        }

        [Fact]
        public void ThePlayerFocusesTheHotspotInReachThatLiesMostStraightAhead()
        {
            GameStart.Start();
            TestLogic.Load(Package);
            IngameGui.IngameInput();
            // Seen from the player at the origin, the vase is nearest at about 0.77, the book is
            // about 1.12 away behind, the lamp about 1.28 ahead, and the door about 5.1 away.
            TestLogic.SceneObject("obj_lamp", new Vector3(0f, 1f, 0.8f));
            TestLogic.SceneObject("obj_vase", new Vector3(0.5f, 0.5f, 0.3f));
            TestLogic.SceneObject("obj_book", new Vector3(0f, 1f, -0.5f));
            TestLogic.SceneObject("obj_door", new Vector3(0f, 1f, 5f));
            TestLogic.Player("chr_david", Vector3.zero);

            Frames.Run(2);

            var picking = ServiceLocator.GetService<IPickingControl>().CurrentPickingProvider;
            // The door is the only object out of reach, and the book counts as in reach even
            // though it lies behind the player.
            Assert.Equal(new[] { "obj_book", "obj_lamp", "obj_vase" }, picking.Candidates.Select(c => c.AssetId).OrderBy(id => id));
            // The lamp wins over the nearer vase, so direction outweighs distance.
            Assert.Equal("obj_lamp", picking.Focus.AssetId);
        }

        [Fact]
        public void InTheInventoryAClickOnAHotspotMarkerFocusesItAndListsItsInteractions()
        {
            GameStart.Start();
            TestLogic.Load(InventoryPackage);
            IngameGui.IngameInput();
            var camera = new GameObject("ItemRenderCamera").AddComponent<UnityEngine.Camera>();
            // The seal sits on the camera's axis at the origin, and the text lies 0.1 to the right
            // and 0.05 up.
            camera.transform.position = new Vector3(0f, 0f, -1f);
            TestLogic.SceneObject("hsp_letter_seal", new Vector3(0f, 0f, 0f));
            TestLogic.SceneObject("hsp_letter_text", new Vector3(0.1f, 0.05f, 0f));
            var map = ServiceLocator.GetService<ISceneObjectMap>();
            map.Rebuild();
            // as the inventory item viewer builds its picking and updates it each frame
            var picking = new InventoryPickingProvider(camera, ServiceLocator.GetService<IGameControl>(), map);
            var layer = new InputLayer("InventoryItemViewer", InputLayerGroup.UI, true, ServiceLocator.GetService<IInputManager>(), ServiceLocator.GetService<IInputFooter>(), PassInputType.KeepAllInput);
            var view = new InventoryPickingView(layer, (action, state, handled) => handled, picking, camera)
            {
                InteractionPointParent = new GameObject("Hotspots").transform,
                InteractionPointPrefab = HotspotPrefab(),
                InteractionList = InteractionList(),
                Blocked = false
            };
            // Picking updates before the view inside one registered callback, so the view reads
            // the provider's candidates from the same frame.
            ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(dt =>
            {
                picking.Update();
                view.Update(dt);
            });
            // Setting the item makes the letter's two hotspots the candidates, and the next two
            // frames let their markers appear.
            picking.SetItem(ServiceLocator.GetService<AssetPool>().GetComponentById<IInventoryAssetComponent>("itm_letter"));
            Frames.Run(2);

            var marker = view.InteractionPointParent.GetComponentsInChildren<InteractionPoint>().Single(p => p.SceneObject.AssetId == "hsp_letter_text");
            // Invoking onClick directly simulates the click. The text then takes focus even though
            // the seal lies on the camera's axis.
            marker.GetComponent<Button>().onClick.Invoke();
            Frames.Run(2);

            Assert.Equal(new[] { "hsp_letter_seal", "hsp_letter_text" }, picking.Candidates.Select(c => c.AssetId).OrderBy(id => id));
            Assert.Equal("hsp_letter_text", picking.Focus.AssetId);
            // Once the text has focus, only its single interaction, read, is listed.
            Assert.Equal(new[] { "read" }, view.InteractionList.Elements.Select(e => e.Command));
        }
    }
}
