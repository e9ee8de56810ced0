/*
 * Drives the in-game text views of an opened GUI through a loaded test package. The steps are:
 * offer dialog choices and pick one by key, show spoken texts before and after turning subtitles
 * off, update a quest, and set tutorial text. Each effect is read back from the dialog, intro,
 * subtitle, popup, tutorial and ingame view models. Values that change during the run, such as the
 * offered choices, are captured when they are current and asserted at the end.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class IngameTextTests : IDisposable
    {
        // Choosing to stay plays a sequence that shows the intro text.
        private const string Logic = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property></asset>
  <asset id=""top_stay""><component type=""DialogTopicComponent""/><property name=""Index"">0</property><property name=""CurrentText"">txt_stay</property></asset>
  <asset id=""txt_stay""><component type=""TextComponent""/><component type=""LogicComponent""/><property name=""Content"">I'll stay.</property><property name=""on.selected"">seq_stay</property></asset>
  <asset id=""top_leave""><component type=""DialogTopicComponent""/><property name=""Index"">3</property><property name=""CurrentText"">txt_leave</property></asset>
  <asset id=""txt_leave""><component type=""TextComponent""/><property name=""Content"">Goodbye.</property></asset>
  <asset id=""seq_stay""><component type=""SequenceComponent""/><property name=""Actions""><![CDATA[<actions><action type=""ShowViewModel"" ViewModelId=""IntroText""/></actions>]]></property></asset>
  <asset id=""spk_hello""><component type=""SpokenTextComponent""/><property name=""Content"">Hello, David.</property></asset>
  <asset id=""spk_thoughts""><component type=""SpokenTextComponent""/><property name=""Content"">Strange house.</property><property name=""Types"">internal</property></asset>
  <asset id=""txt_tutorial""><component type=""TextComponent""/><property name=""Content"">Hold to run</property></asset>
  <asset id=""qst_cellar""><component type=""QuestlogEntryComponent""/><property name=""Active"">true</property><property name=""Text"">txt_cellar</property></asset>
  <asset id=""txt_cellar""><component type=""TextComponent""/><property name=""Content"">Search the cellar</property></asset>
</package>";

        public void Dispose()
        {
            // Resets the PlayerLoop that Frames drives, so the next test does not start with this
            // test's GUI still in it.
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Looks a component up by asset id in the AssetPool service, so it only finds assets after
        /// Gui.Logic has loaded the package.
        /// </summary>
        private static T Component<T>(string assetId) where T : class
        {
            return ServiceLocator.GetService<AssetPool>().GetComponentById<T>(assetId);
        }

        [Fact]
        public void DialogOptionsWaitOnTheChoiceKeysSubtitlesFollowTheSettingAndPopupsAndTutorialsShowWhilePlaying()
        {
            var gui = new Gui();
            var dialog = gui.Add<DialogViewModel>("Dialog");
            dialog.InteractionList.InteractionListElementPrefab = Gui.Prefab<InteractionListElementWidget>("Option");
            var intro = gui.Screen<IntroTextViewModel>("IntroText");
            // The key "ui_confirm" is expected to show as "Confirm" once the intro is displayed.
            intro.LocaKey = "ui_confirm";
            var subtitles = gui.Screen<SpokenTextViewModel>("SpokenText");
            subtitles.SpokenTextPrefab = Gui.Prefab<SpokenTextWidget>("SpokenText");
            var popups = gui.Screen<IngamePopupViewModel>("IngamePopup");
            popups.IngamePopupPrefab = Gui.Prefab<IngamePopupWidget>("Popup");
            var tutorial = gui.Screen<TutorialViewModel>("Tutorial");
            var ingame = gui.Screen<IngameViewModel>("Ingame");
            gui.Open();
            // The package must be loaded after Open and before Play, because Play starts the
            // snapshot snap_new defined in it.
            Gui.Logic(Logic);
            gui.Play("snap_new");

            // The topics are passed leave first, yet the expected list has stay as ChoiceA and
            // leave as ChoiceB, matching their Index values 0 and 3 rather than the order passed.
            ServiceLocator.GetService<IDialogView>().ShowOptions(new[] { Component<IDialogTopicComponent>("top_leave"), Component<IDialogTopicComponent>("top_stay") });
            // One frame lets the interaction list build its elements before they are read.
            Frames.Run(1);
            // Captured now because choosing an option empties the list, which the test also
            // asserts.
            var offered = dialog.InteractionList.Elements.Select(e => e.Action + ": " + e.Widget.ContentLabel.text).ToList();
            // Alpha1 picks the first choice, txt_stay, whose on.selected runs seq_stay; its
            // ShowViewModel action activates IntroText, which Frames.Until waits for.
            Frames.Press(KeyCode.Alpha1);
            Frames.Until(() => intro.gameObject.activeSelf);
            var view = ServiceLocator.GetService<ISpokenTextView>();
            // Shown while subtitles are still on; being typed internal, it is expected in italics.
            view.ShowSpokenText(Component<ISpokenTextComponent>("spk_thoughts"));
            var config = ServiceLocator.GetService<IConfig>();
            config.GetSetting("lang_subtitles").Value = "False";
            // Apply is needed for the changed lang_subtitles value to take effect; the following
            // spoken text "Hello, David." must then not be added, leaving only "Strange house.".
            config.Apply();
            view.ShowSpokenText(Component<ISpokenTextComponent>("spk_hello"));
            // A single quest update is expected to produce one popup reading "Questlog updated".
            ServiceLocator.GetService<IQuestlogView>().UpdateEntry(Component<IQuestlogEntryComponent>("qst_cellar"));
            ServiceLocator.GetService<ITutorialView>().SetTutorialText(Component<ITextComponent>("txt_tutorial"));

            Assert.Equal(new[] { "ChoiceA: I'll stay.", "ChoiceB: Goodbye." }, offered);
            Assert.Empty(dialog.InteractionList.Elements);
            Assert.Equal("Confirm", intro.Label.text);
            Assert.Equal(new[] { "Strange house." }, subtitles.SpokenTexts.Select(w => w.Text));
            Assert.Equal(FontStyle.Italic, subtitles.SpokenTexts[0].TextLabel.fontStyle);
            Assert.Equal(new[] { "Questlog updated" }, popups.Widgets.Select(w => w.Text));
            Assert.True(tutorial.gameObject.activeSelf);
            Assert.Equal("Hold to run", tutorial.Text.text);
            Assert.True(ingame.gameObject.activeSelf);
            Assert.Equal("Leave", ingame.LeaveCloseupButton.GetComponentInChildren<Text>(true).text);
        }
    }
}
