/*
 * Walks the in-game menu through one save, one load and one delete, using keyboard presses and
 * clicks on the generated savegame list. The save and load screens share one builder that gives
 * each a title and a list of lockable buttons, each button carrying a SavegameWidget. The savegame
 * manager is resolved before the GUI opens, and its entries are checked at the end. Each step
 * waits for the named GUI state before the next input. This ordering matters because the lists are
 * rebuilt whenever a screen opens.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class SaveLoadTests : IDisposable
    {
        /// <summary>
        /// chr_david is the snapshot's active player, so starting snap_new puts a playable
        /// character in the game.
        /// </summary>
        private const string Logic = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property><property name=""ActivePlayer"">chr_david</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        // A screen listing the savegames, its widgets lockable buttons of a toggle group, under its title.
        private static T SavegameScreen<T>(Gui gui, string id) where T : LoadSaveGameScreenViewModel
        {
            var screen = gui.Screen<T>(id);
            Gui.Child<Text>(screen.transform, "Title");
            screen.ListConfig = Gui.WidgetList<LockableButton>(screen.transform, "Savegame");
            Gui.Wire(screen.ListConfig.Prefab.AddComponent<SavegameWidget>());
            return screen;
        }

        private static LockableButton[] Savegames(LoadSaveGameScreenViewModel screen)
        {
            // Reads the buttons currently instantiated under the list's layout group, so each call
            // reflects the latest rebuild of the list.
            return screen.ListConfig.LayoutGroup.GetComponentsInChildren<LockableButton>();
        }

        [Fact]
        public void TheIngameMenuSavesInANewSlotWhileTheSavingIndicatorShowsAndLoadsOrDeletesTheListedSavegame()
        {
            var gui = new Gui();
            var saveGame = SavegameScreen<SaveGameScreenViewModel>(gui, "SaveGame");
            var loadGame = SavegameScreen<LoadGameScreenViewModel>(gui, "LoadGame");
            var saving = gui.Screen<SavingIndicatorViewModel>("Saving");
            Gui.Child<Text>(saving.transform, "Label");
            var indicator = gui.Screen<SimpleLoadingIndicatorViewModel>("LoadingIndicator");
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            var savegames = ServiceLocator.GetService<ISavegameManager>();
            gui.Open();
            Gui.Logic(Logic);
            gui.Play("snap_new");

            // M opens the in-game menu from the Ingame state.
            Frames.Press(KeyCode.M);
            gui.Until("IngameMenu.List");
            Gui.Click(Gui.MainMenuButton(mainMenu, "SaveGame"));
            gui.Until("IngameMenu.SaveGame");
            // Captured before anything is saved: a fresh game lists a single "New Savegame" slot.
            var slots = Savegames(saveGame).Select(b => b.GetComponent<SavegameWidget>().Title).ToList();
            // Clicking that slot saves into it and returns to Ingame.
            Gui.Click(Savegames(saveGame)[0]);
            gui.Until("Ingame");
            Frames.Press(KeyCode.M);
            gui.Until("IngameMenu.List");
            Gui.Click(Gui.MainMenuButton(mainMenu, "LoadGame"));
            gui.Until("IngameMenu.LoadGame");
            var listed = Savegames(loadGame).Select(b => b.GetComponent<SavegameWidget>().Title).ToList();
            // Selecting the listed savegame and confirming with Return loads it, after which the
            // loading indicator's label reads "100 %".
            Gui.Click(Savegames(loadGame)[0]);
            Frames.Press(KeyCode.Return);
            gui.Until("Ingame");
            var progress = indicator.ProgressLabel.text;
            Frames.Press(KeyCode.M);
            gui.Until("IngameMenu.List");
            Gui.Click(Gui.MainMenuButton(mainMenu, "LoadGame"));
            gui.Until("IngameMenu.LoadGame");
            // Home followed by Return removes the selected savegame. The last two asserts check
            // this against both the manager's entries and the rebuilt load list.
            Frames.Press(KeyCode.Home);
            Frames.Press(KeyCode.Return);

            Assert.Equal(new[] { "New Savegame" }, slots);
            Assert.Equal("Saving", saving.GetComponentInChildren<Text>(true).text);
            Assert.Equal(new[] { "savegame_" }, listed);
            Assert.Equal("100 %", progress);
            Assert.Empty(savegames.Entries);
            Assert.Empty(Savegames(loadGame));
        }
    }
}
