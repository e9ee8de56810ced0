using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using Ionic.Zip;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Debugging
{
    public class SnapshotTests : IDisposable
    {
        private const string Assets = @"
<asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
<asset id=""chr_david""><component type=""ContextReciever""/></asset>
<asset id=""itm_key""><property name=""Found"">false</property></asset>
<asset id=""snap_desk""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property><property name=""ActivePlayer"">chr_david</property></asset>";

        private readonly DebugGame _game = new DebugGame(Assets, data => File.WriteAllText(Path.Combine(data, "version"), "1.2.3.4\n"));

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void F12WritesASnapshotAndPausesUntilATypedDescriptionIsEnteredWithReturn()
        {
            _game.StartGame("snap_desk");
            // the player's log, which the Unity player writes on Linux
            var playerLog = Path.Combine(_game.HomeFolder, ".config", "unity3d", "GalsaNia", "BlackMirror", "Player.log");
            // The log's folder path does not exist in the fresh home, so it is created before the
            // file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(playerLog));
            File.WriteAllText(playerLog, "the player's log");

            Frames.Press(KeyCode.F12);
            var folder = Directory.GetDirectories(Path.Combine(_game.HomeFolder, "Documents", "BlackMirror", "snapshots")).Single();
            // The file names are sorted ordinally so the comparison does not depend on the order
            // the file system lists them in.
            var files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToList();
            // Read right after F12, while the description is still pending: the game is paused at
            // 0.
            var pausedTimeScale = Time.timeScale;
            string itemState;
            using (var gamestate = ZipFile.Read(Path.Combine(folder, "gamestate.zip")))
            using (var reader = new StreamReader(gamestate["itm_key"].OpenReader()))
            {
                itemState = reader.ReadToEnd();
            }

            // the description field comes up some frames after the snapshot
            Frames.Run(6);
            // The typed text is set as the frame's input string. One frame lets the description
            // field take it before Return confirms it.
            UnityEngine.Input.inputString = "the key is gone";
            Frames.Run(1);
            Frames.Press(KeyCode.Return);
            var snapshot = XDocument.Load(Path.Combine(folder, "snapshot.xml")).Root;

            Assert.Equal(new[] { "connections.log", "gameplay.rec", "gamestate.zip", "screenshot.png", "unity.log" }, files);
            Assert.Equal(0f, pausedTimeScale);
            Assert.Contains("Found=false", itemState);
            Assert.Equal("the key is gone", snapshot.Element("summary").Value);
            Assert.Equal("1.2.3.4", ServiceLocator.GetService<IVersionView>().GetVersion());
            Assert.Equal(new[] { "cls_desk", "LinuxPlayer", "version_1.2.3", "build_4" }, snapshot.Element("labels").Elements("label").Select(l => l.Value));
            // Once the description is entered, time runs at scale 1 again.
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
