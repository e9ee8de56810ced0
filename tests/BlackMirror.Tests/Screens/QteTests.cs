/*
 * Drives two quick-time-event stages through the whole GUI and checks which result screen each one
 * ends on. The logic package ties each stage to a sequence. The door stage's success shows the Won
 * screen, and the rope stage's failure shows the Lost screen. The test builds the QTE view model
 * and its two widget prefabs, opens the GUI, loads the logic and starts the snapshot before it
 * plays any sequence. The second stage is timed from the moment its widget appears until Lost
 * shows. It then checks that no widgets are left and that QTE input is switched off.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class QteTests : IDisposable
    {
        // The stages' logic shows a screen for each result the QTE system hands it.
        private const string Logic = @"<package name=""test"">
  <asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
  <asset id=""snap_new""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property></asset>
  <asset id=""qte_door""><component type=""QTEStageComponent""/><component type=""LogicComponent""/><property name=""PreferredDuration"">2</property><property name=""CanFail"">true</property><property name=""on.stage.Success"">seq_won</property></asset>
  <asset id=""qte_rope""><component type=""QTEStageComponent""/><component type=""LogicComponent""/><property name=""Type"">ButtonMash</property><property name=""Difficulty"">Hard</property><property name=""PreferredDuration"">2</property><property name=""CanFail"">true</property><property name=""on.stage.Fail"">seq_lost</property></asset>
  <asset id=""seq_door""><component type=""SequenceComponent""/><property name=""Actions""><![CDATA[<actions><action type=""QTEStage"" StageId=""qte_door""/></actions>]]></property></asset>
  <asset id=""seq_rope""><component type=""SequenceComponent""/><property name=""Actions""><![CDATA[<actions><action type=""QTEStage"" StageId=""qte_rope""/></actions>]]></property></asset>
  <asset id=""seq_won""><component type=""SequenceComponent""/><property name=""Actions""><![CDATA[<actions><action type=""ShowViewModel"" ViewModelId=""Won""/></actions>]]></property></asset>
  <asset id=""seq_lost""><component type=""SequenceComponent""/><property name=""Actions""><![CDATA[<actions><action type=""ShowViewModel"" ViewModelId=""Lost""/></actions>]]></property></asset>
</package>";

        /// <summary>
        /// xUnit disposes the class after each fact, so the player loop is reset and the next test
        /// does not inherit it.
        /// </summary>
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Looks up the sequence by asset id in the AssetPool and hands it to the
        /// ActionSequencePlayer. Both services come from the opened GUI and the loaded logic, so
        /// this only works after gui.Open, Gui.Logic and gui.Play.
        /// </summary>
        private static void Play(string sequenceId)
        {
            ServiceLocator.GetService<ActionSequencePlayer>().PlaySequence(ServiceLocator.GetService<AssetPool>().GetComponentById<ISequenceComponent>(sequenceId));
        }

        [Fact]
        public void APressInTimeWinsTheSinglePressStageAndTooFewPressesLoseTheHardButtonMashAfterItsFailTime()
        {
            var gui = new Gui();
            gui.Add<QTEDifficultySettingsProvider>("QTEDifficulties");
            var qte = gui.Add<QTEStageViewModel>("QTEStage");
            qte.SinglePressPrefab = Gui.Prefab<QTESinglePressWidget>("SinglePress");
            // Each widget prefab gets an Animator, so every widget instantiated from it carries
            // one.
            qte.SinglePressPrefab.gameObject.AddComponent<Animator>();
            qte.ButtonMashPrefab = Gui.Prefab<QTEButtonMashWidget>("ButtonMash");
            qte.ButtonMashPrefab.gameObject.AddComponent<Animator>();
            var won = gui.Screen<ViewModel>("Won");
            var lost = gui.Screen<ViewModel>("Lost");
            gui.Open();
            Gui.Logic(Logic);
            // Starts the game from snap_new, whose only context is the closeup cls_desk.
            gui.Play("snap_new");

            Play("seq_door");
            // Two frames pass before the press, so it lands while the door stage is already
            // running.
            Frames.Run(2);
            // the left mouse button is QTE button A
            Frames.Press(KeyCode.Mouse0);
            Frames.Until(() => won.gameObject.activeSelf);
            // Recorded when Won first shows, and asserted true below: the single-press widget is
            // still under WidgetParent at that moment.
            var lingering = qte.WidgetParent.GetComponentInChildren<QTESinglePressWidget>() != null;
            Play("seq_rope");
            // The clock starts only once the button-mash widget exists, so the time the sequence
            // takes to start the stage is not measured.
            Frames.Until(() => qte.WidgetParent.GetComponentInChildren<QTEButtonMashWidget>() != null);
            var started = Time.time;
            Frames.Until(() => lost.gameObject.activeSelf);

            Assert.True(lingering);
            // presses stop counting after half a second (two a second on hard), then the hard fail time of a second runs out
            Assert.InRange(Time.time - started, 1.45f, 1.55f);
            // After the fail, no widget of either stage remains under WidgetParent.
            Assert.Equal(0, qte.WidgetParent.childCount);
            Assert.False(ServiceLocator.GetService<IIngameInputManager>().QTEInteraction.Active);
        }
    }
}
