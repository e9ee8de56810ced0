/*
 * Checks main-menu navigation in a normal and a kiosk GUI. One test opens the Controls screen from
 * the menu and uses Escape to return to the menu's default list. The other shows that the kiosk
 * menu offers only Controls, and that ending the demo shows the end screen until Escape stops the
 * game. Each test captures intermediate visibility before moving on and asserts everything at the
 * end.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Kiosk;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class MenuNavigationTests : IDisposable
    {
        // The game goes on in a close-up, a context without a scene of its own (scenes are engine content, not shipped).
        public const string Logic = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void AMainMenuEntryShowsItsScreenInsteadOfTheMenuAndBackReturnsToTheMenusDefaultList()
        {
            var gui = new Gui();
            var controls = gui.Screen<ControlsViewModel>("Controls");
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            gui.Open();

            Gui.Click(Gui.MainMenuButton(mainMenu, "Controls"));
            gui.Until("MainMenu.Controls");
            // Captured while in Controls, since Escape hides the screen again: Controls shown and
            // the menu hidden.
            var shownInControls = new[] { controls.gameObject.activeSelf, mainMenu.gameObject.activeSelf };
            Frames.Press(KeyCode.Escape);
            gui.Until("MainMenu.List");

            Assert.Equal(new[] { true, false }, shownInControls);
            Assert.False(controls.gameObject.activeSelf);
            Assert.True(mainMenu.gameObject.activeSelf);
            Assert.True(Gui.MainMenuButton(mainMenu, "Controls").interactable);
            // The menu header is expected to stay hidden on the main menu's list.
            Assert.False(ViewModel.Find("MenuHeader").gameObject.activeSelf);
        }

        [Fact]
        public void InTheKioskDemoTheMenuOffersOnlyTheControlsAndTheDemosEndShowsTheEndScreenUntilTheGameIsStopped()
        {
            var gui = new Gui(kiosk: true);
            var endScreen = gui.Screen<GameOverScreenViewModel>("GameOver");
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            gui.Open();
            Gui.Logic(Logic);
            // Read before play starts; in kiosk mode the only button under ButtonParent is
            // expected to be Controls.
            var offered = mainMenu.ButtonParent.GetComponentsInChildren<LockableButton>().Select(b => b.name).ToList();

            gui.Play("snap_new");
            // GameOver with "EndGCDemo" is expected to enter a menu state of that name showing the
            // end screen without its restart button.
            ServiceLocator.GetService<IGameControl>().GameOver("EndGCDemo");
            gui.Until("EndGCDemo");
            var endScreenShown = endScreen.gameObject.activeSelf;
            // Escape leaves the end screen, returns to the menu list and stops the game, so
            // IsGameRunning is false afterwards.
            Frames.Press(KeyCode.Escape);
            gui.Until("MainMenu.List");

            Assert.IsType<KioskMenuStateMachine>(gui.Menu);
            Assert.Equal(new[] { "Controls" }, offered);
            Assert.True(endScreenShown);
            Assert.False(endScreen.RestartButton.gameObject.activeSelf);
            Assert.False(endScreen.gameObject.activeSelf);
            Assert.False(ServiceLocator.GetService<IGameControl>().IsGameRunning);
        }
    }
}
