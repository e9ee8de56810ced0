/*
 * Starts the debug game on a snapshot whose single context is a close-up. Every label reported
 * through GUILayout's Shown hook is recorded. The test opens the overlay with F11, pages through
 * its modes, and closes it again. The hook is set in the constructor and cleared in Dispose, so
 * labels from one test never reach another. Each page is stored under the label that follows ">",
 * so a mode seen twice keeps only its latest labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Debugging
{
    public class DebugViewTests : IDisposable
    {
        // The game goes on in a close-up, a context without a scene of its own (scenes are engine content and not shipped).
        private const string Assets = @"
<asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
<asset id=""cls_drawer""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
<asset id=""con_desk""><component type=""ContextConnectionComponent""/><property name=""Connections"">open</property>
  <property name=""Connection.open.From"">cls_desk</property><property name=""Connection.open.To"">cls_drawer</property></asset>
<asset id=""chr_david""><component type=""ContextReciever""/></asset>
<asset id=""snap_desk""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property><property name=""ActivePlayer"">chr_david</property></asset>";

        /// <summary>
        /// Holds the labels in the order they were shown during the frames since the last Clear.
        /// </summary>
        private readonly List<string> _shown = new List<string>();
        private readonly DebugGame _game = new DebugGame(Assets);

        public DebugViewTests()
        {
            GUILayout.Shown = _shown.Add;
        }

        public void Dispose()
        {
            GUILayout.Shown = null;
            _game.Dispose();
        }

        [Fact]
        public void F11ShowsTheOverlayWhoseModesPageThroughAndDrawFromTheRunningGame()
        {
            _game.StartGame("snap_desk");
            Frames.Run(2);
            // Taken before F11 and asserted to be 0: the overlay shows nothing while hidden.
            var hidden = _shown.Count;

            Frames.Press(KeyCode.F11);
            var pages = new Dictionary<string, List<string>>();
            // more presses of the next-mode button than there are modes: the paging goes round
            for (var i = 0; i < 20; i++)
            {
                _shown.Clear();
                Frames.Run(1);
                // The label after ">" is taken as the current mode's name. If no ">" is shown,
                // IndexOf returns -1 and the first label is used.
                pages[_shown[_shown.IndexOf(">") + 1]] = _shown.ToList();
                // JoystickButton5 advances to the next mode. Press takes two frames, one with the
                // key down and one with it up.
                Frames.Press(KeyCode.JoystickButton5);
            }
            Frames.Press(KeyCode.F11);
            _shown.Clear();
            Frames.Run(2);

            Assert.Equal(0, hidden);
            // There are 15 expected mode names against 20 presses, so every mode is seen even
            // though paging wraps. Ordinal sorting keeps the expected order independent of
            // culture.
            Assert.Equal(new[]
            {
                "Animation Playback Mode", "AutoAnimation", "Benchmark", "Companion", "Connections", "Gameplay Log", "Index", "Jobs",
                "ResourceMemoryUsage", "ResourceReference", "Savegames", "Sequence", "Showroom", "Snapshot", "Vision"
            }, pages.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Contains("Snapshot", pages["Index"]);
            Assert.Contains("snap_desk", pages["Snapshot"]);
            Assert.Contains("MaySave: True", pages["Savegames"]);
            Assert.Contains("[con_desk]", pages["Connections"]);
            Assert.Contains(pages["Jobs"], l => l.StartsWith("MaxWorkerThreads: "));
            // After the second F11 and two more frames, no labels are shown, so the overlay is
            // hidden again.
            Assert.Empty(_shown);
        }
    }
}
