/*
 * Tests main-menu screens against a package that defines only chapters 1 and 3. They cover
 * offering unlocked chapters on the New Game screen and starting the chosen one, keeping the menu
 * header's tabs in step when switching from the questlog to the in-game menu, and opening an art
 * gallery image from Extras. Each test builds its own GUI, opens it, then drives it by clicks or
 * key presses and waits for named menu states with gui.Until.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class MainMenuTests : IDisposable
    {
        /// <summary>
        /// Only snap_chapter1 and snap_chapter3 exist here, so only chapters 1 and 3 can actually
        /// start.
        /// </summary>
        private const string Chapters = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""cls_cellar""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""snap_chapter1""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property></asset>
  <asset id=""snap_chapter3""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_cellar</property></asset>
  <asset id=""qst_cellar""><component type=""QuestlogEntryComponent""/><property name=""Active"">true</property><property name=""Text"">txt_cellar</property></asset>
  <asset id=""txt_cellar""><component type=""TextComponent""/><property name=""Content"">Search the cellar</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Builds a New Game screen whose five buttons and five snapshot ids pair by index: button
        /// Chapter3 at index 2 starts snap_chapter3.
        /// </summary>
        private static NewGameScreenViewModel NewGameScreen(Gui gui)
        {
            var screen = gui.Screen<NewGameScreenViewModel>("NewGame");
            // Range(1, 5) yields 1 to 5, giving buttons named Chapter1 to Chapter5.
            screen.ChapterButtons = Enumerable.Range(1, 5).Select(i => Gui.Child<LockableButton>(screen.transform, "Chapter" + i)).ToList();
            screen.Snapshots.AddRange(new[] { "snap_chapter1", "snap_chapter2", "snap_chapter3", "snap_chapter4", "snap_chapter5" });
            return screen;
        }

        [Fact]
        public void NewGameOffersTheChaptersTheGameUnlockedAndStartsTheChosenOne()
        {
            var gui = new Gui();
            var newGame = NewGameScreen(gui);
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            gui.Open();
            Gui.Logic(Chapters);

            // Unlocking chapter 3 before the screen opens makes its button interactable; chapter 1
            // is expected unlocked too, giving true, false, true, false, false.
            ServiceLocator.GetService<IMessageBus>().Publish(new UnlockChapterMessage(this, 3));
            Gui.Click(Gui.MainMenuButton(mainMenu, "NewGame"));
            gui.Until("MainMenu.NewGame");
            // Read before choosing, as starting a chapter hides the menu.
            var offered = newGame.ChapterButtons.Select(b => b.interactable).ToList();
            // Index 2 is Chapter3; Return then confirms, and the game must run snap_chapter3, so
            // cls_cellar is the only current context.
            Gui.Click(newGame.ChapterButtons[2]);
            Frames.Press(KeyCode.Return);
            gui.Until("Ingame");

            Assert.Equal(new[] { true, false, true, false, false }, offered);
            Assert.Equal("Chapter 3", newGame.ChapterButtons[2].GetComponentInChildren<Text>(true).text);
            // Starting or unlocking chapter 3 is expected to store "true" under the chapter_3
            // config key.
            Assert.Equal("true", ServiceLocator.GetService<IConfig>().GetValue("chapter_3"));
            Assert.Equal(new[] { "cls_cellar" }, ServiceLocator.GetService<IGameControl>().CurrentContexts.Select(c => c.Owner.Id));
            Assert.False(mainMenu.gameObject.activeSelf);
        }

        [Fact]
        public void OnceTheQuestlogIsClosedItsHeaderTabIsOffAgainWhenTheHeaderShowsTheIngameMenu()
        {
            var gui = new Gui();
            var header = gui.Root.GetComponentInChildren<MenuHeaderViewModel>(true);
            gui.Open();
            Gui.Logic(Chapters);
            gui.Play("snap_chapter1");

            // The first Q opens the questlog and the second closes it back to Ingame, so the
            // questlog tab must be switched off again when M opens the in-game menu.
            Frames.Press(KeyCode.Q);
            gui.Until("Notebook.Questlog");
            Frames.Press(KeyCode.Q);
            gui.Until("Ingame");
            Frames.Press(KeyCode.M);
            gui.Until("IngameMenu.List");

            Assert.True(header.IngameMenuButton.isOn);
            Assert.False(header.QuestlogButton.isOn);
        }

        [Fact]
        public void TheExtrasScreenOpensWithTheShippedArtGalleryAndShowsTheChosenImage()
        {
            var gui = new Gui();
            var extras = gui.Screen<ExtrasScreenViewModel>("Extras");
            var image = Gui.Child<ArtGalleryWidget>(extras.transform, "Image");
            // The gallery image id must name a file the game ships; the shown texture is expected
            // to be 4 pixels wide.
            image.ImageId = "placeholder.png";
            image.UnlockWithChapter = 1;
            extras.ArtGallery = gui.Screen<ArtGalleryViewModel>("ArtGallery");
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            gui.Open();

            Gui.Click(Gui.MainMenuButton(mainMenu, "Extras"));
            gui.Until("MainMenu.Extras");
            Gui.Click(image.Button);
            gui.Until("MainMenu.Extras.ArtGallery");

            Assert.True(extras.ArtGallery.Image.enabled);
            Assert.Equal(4, extras.ArtGallery.Image.texture.width);
        }
    }
}
