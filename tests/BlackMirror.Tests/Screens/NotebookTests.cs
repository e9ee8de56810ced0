/*
 * Walks the notebook screens of a running game started from a package whose player carries two
 * items and has one diary entry and two quests. The inventory is opened by key, an item is
 * examined and closed, the diary is opened and an entry read, and Tab moves on to the questlog.
 * The Inventory and Diary helpers wire the view models, prefabs and pages the screens need before
 * Open. Values seen on each screen are captured there and asserted after the walk.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class NotebookTests : IDisposable
    {
        private const string Logic = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""chr_david""><component type=""ContextReciever""/><property name=""Inventory"">itm_key,itm_letter</property></asset>
  <asset id=""itm_key""><component type=""InventoryAssetComponent""/><property name=""ItemTitle"">txt_key</property></asset>
  <asset id=""txt_key""><component type=""TextComponent""/><property name=""Content"">Old key</property></asset>
  <asset id=""itm_letter""><component type=""InventoryAssetComponent""/></asset>
  <asset id=""dia_castle""><component type=""DiaryEntryComponent""/><property name=""Active"">true</property><property name=""Text"">txt_castle</property></asset>
  <asset id=""txt_castle""><component type=""TextComponent""/><property name=""Content"">The castle is cold.</property></asset>
  <asset id=""qst_cellar""><component type=""QuestlogEntryComponent""/><property name=""Active"">true</property><property name=""OrderId"">2</property><property name=""Text"">txt_cellar</property></asset>
  <asset id=""txt_cellar""><component type=""TextComponent""/><property name=""Content"">Search the cellar</property></asset>
  <asset id=""qst_arrive""><component type=""QuestlogEntryComponent""/><property name=""Active"">true</property><property name=""Done"">true</property><property name=""OrderId"">1</property><property name=""Text"">txt_arrive</property></asset>
  <asset id=""txt_arrive""><component type=""TextComponent""/><property name=""Content"">Arrive at the castle</property></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property><property name=""ActivePlayer"">chr_david</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Sets up the inventory with its item viewer and a button prefab that also carries an
        /// InventoryItemWidget; Gui.Wire is applied to that widget before the prefab is used.
        /// </summary>
        private static InventoryScreenViewModel Inventory(Gui gui)
        {
            var inventory = gui.Screen<InventoryScreenViewModel>("Inventory");
            inventory.ItemViewer = gui.Screen<InventoryItemViewerViewModel>("InventoryItemViewer");
            inventory.InventoryListButtonPrefab = Gui.Prefab<LockableButton>("InventoryButton");
            Gui.Wire(inventory.InventoryListButtonPrefab.gameObject.AddComponent<InventoryItemWidget>());
            return inventory;
        }

        /// <summary>
        /// Uses the DiaryViewModel already under the GUI root and gives it an entry viewer that
        /// points back to it. It also adds one chapter-1 page holding a widget for dia_castle and
        /// five chapter buttons, then returns the viewer for the test to read.
        /// </summary>
        private static DiaryEntryViewerViewModel Diary(Gui gui)
        {
            var diary = gui.Root.GetComponentInChildren<DiaryViewModel>(true);
            diary.DiaryEntryViewer = gui.Screen<DiaryEntryViewerViewModel>("DiaryEntryViewer");
            diary.DiaryEntryViewer.Diary = diary;
            diary.DiaryEntryViewer.WidgetPrefab = Gui.Prefab<DiaryEntryViewerWidget>("DiaryEntry");
            var page = Gui.Child<NotebookPageWidget>(diary.transform, "Chapter1");
            // The page is tied to chapter 1, and its only entry widget names dia_castle, the
            // active diary entry in the package.
            page.Chapter = 1;
            Gui.Child<DiaryEntryWidget>(page.transform, "Castle").AssetId = "dia_castle";
            diary.Pages.Add(page);
            diary.ChapterButtons.AddRange(Enumerable.Range(1, 5).Select(i => Gui.Child<LockableButton>(diary.transform, "Chapter" + i)));
            return diary.DiaryEntryViewer;
        }

        [Fact]
        public void TheInventoryListsTheCarriedItemsToExamineAndTheHeaderTabsLeadOnToTheDiaryEntriesAndTheOrderedQuestlog()
        {
            var gui = new Gui();
            var inventory = Inventory(gui);
            var entryViewer = Diary(gui);
            var questlog = gui.Root.GetComponentInChildren<QuestlogViewModel>(true);
            var header = gui.Root.GetComponentInChildren<MenuHeaderViewModel>(true);
            gui.Open();
            Gui.Logic(Logic);
            gui.Play("snap_new");

            Frames.Press(KeyCode.I);
            gui.Until("Inventory.List");
            // The expected order, itm_letter before "Old key", differs from the inventory order in
            // the package.
            var items = inventory.InventoryButtonParent.GetComponentsInChildren<InventoryItemWidget>().Select(w => w.Name).ToList();
            // Buttons in ItemButtonAssets are expected to be named after their item's asset id, so
            // itm_key finds exactly one.
            Gui.Click(inventory.ItemButtonAssets.Keys.Single(b => b.name == "itm_key"));
            gui.Until("Inventory.ExamineItem");
            var viewerShown = inventory.ItemViewer.gameObject.activeSelf;
            Gui.Click(inventory.ItemViewer.CloseButton);
            gui.Until("Inventory.List");
            Gui.Click(inventory.CloseButton);
            gui.Until("Ingame");
            // The inventory must be closed back to Ingame first; J then opens the diary with its
            // header tab on.
            Frames.Press(KeyCode.J);
            gui.Until("Notebook.Diary");
            var diaryTab = header.DiaryButton.isOn;
            // Return opens the selected diary entry, whose viewer shows the text of txt_castle.
            Frames.Press(KeyCode.Return);
            gui.Until("Notebook.DiaryEntry");
            var entry = entryViewer.WidgetParent.GetComponentInChildren<Text>().text;
            Gui.Click(entryViewer.CloseButton);
            gui.Until("Notebook.Diary");
            // Tab moves from the diary to the questlog, and the header's questlog tab is expected
            // to be on afterwards.
            Frames.Press(KeyCode.Tab);
            gui.Until("Notebook.Questlog");
            var quests = questlog.ListConfig.LayoutGroup.GetComponentsInChildren<QuestlogEntryWidget>().Select(w => w.Text).ToList();

            Assert.Equal(new[] { "itm_letter", "Old key" }, items);
            Assert.True(viewerShown);
            Assert.True(diaryTab);
            Assert.Equal("The castle is cold.", entry);
            Assert.Equal(new[] { "Arrive at the castle", "Search the cellar" }, quests);
            Assert.True(header.QuestlogButton.isOn);
            Assert.Equal("Close", questlog.CloseButton.GetComponentInChildren<Text>(true).text);
        }
    }
}
