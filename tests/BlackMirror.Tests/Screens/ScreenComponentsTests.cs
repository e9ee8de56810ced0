/*
 * Checks, with VR switched on, how the game camera, the VR UI camera and the screen fader behave
 * as the game starts and the in-game menu opens and closes. The blur and colour-correction effects
 * are added to the game camera before the GUI opens, so the menu has an effect to toggle. The game
 * is started directly through IGameControl with the snapshot from the menu navigation tests'
 * logic.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class ScreenComponentsTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void InVrTheIngameMenuOpensTheVrCameraOverTheBlurredGameWhileTheFaderBlackensTheStartOfTheGame()
        {
            var gui = new Gui();
            var vr = gui.Root.GetComponentInChildren<VRManager>();
            vr.GameCamera.gameObject.AddComponent<BlurOptimized>();
            vr.GameCamera.gameObject.AddComponent<ColorCorrectionCurves>();
            var vrHint = Gui.Child<OnlyVR>(vr.transform, "VRHint");
            var fader = gui.Root.GetComponentInChildren<ScreenFader>();
            gui.Open();
            // Reuses the menu navigation logic, which must define the snap_new snapshot used
            // below.
            Gui.Logic(MenuNavigationTests.Logic);

            vr.VREnabled = true;
            ServiceLocator.GetService<IGameControl>().StartGame(ServiceLocator.GetService<AssetPool>().GetComponentById<IGameSnapshotProviderComponent>("snap_new"));
            // The fader first turns fully black as the game starts. Once Ingame is reached it has
            // faded back to transparent, which is checked through faded.
            Frames.Until(() => fader.FullScreenImage.color == Color.black);
            gui.Until("Ingame");
            var faded = fader.FullScreenImage.color;
            Frames.Press(KeyCode.M);
            gui.Until("IngameMenu.List");
            // Joins three values into one string for a single assert. "True Nothing True" means
            // the VR UI camera is on, its clear flags are Nothing, and the game camera's blur is
            // enabled.
            var inMenu = vr.VRUICamera.enabled + " " + vr.VRUICamera.clearFlags + " " + vr.GameCamera.GetComponent<BlurOptimized>().enabled;
            Frames.Press(KeyCode.M);
            gui.Until("Ingame");

            Assert.True(vrHint.gameObject.activeSelf);
            Assert.Equal(new Color(0f, 0f, 0f, 0f), faded);
            Assert.Equal("True Nothing True", inMenu);
            Assert.False(vr.VRUICamera.enabled);
            Assert.False(vr.GameCamera.GetComponent<BlurOptimized>().enabled);
        }
    }
}
