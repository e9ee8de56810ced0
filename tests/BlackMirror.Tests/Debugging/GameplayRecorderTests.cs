/*
 * Starts the debug game on the desk snapshot and makes two "use" interactions on itm_key, with its
 * Found property switched from false to true between them. F12 then writes a snapshot, and the
 * test reads the gameplay.rec zip inside it. Return closes the snapshot, and the test reverts to
 * the recorder's last record. The record with the Found change is the first element in the file,
 * and the last element has no modifications. Reverting to Records.Last restores Found false and
 * the single cls_desk context.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using Ionic.Zip;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Debugging
{
    public class GameplayRecorderTests : IDisposable
    {
        private const string Assets = @"
<asset id=""cls_desk""><component type=""ContextProvider""/><property name=""Layer"">closeup</property></asset>
<asset id=""chr_david""><component type=""ContextReciever""/></asset>
<asset id=""itm_key""><component type=""InteractionComponent""/><property name=""Interactions"">use</property><property name=""Found"">false</property></asset>
<asset id=""snap_desk""><component type=""GameSnapshotProvider""/><property name=""Contexts"">cls_desk</property><property name=""ActivePlayer"">chr_david</property></asset>";

        private readonly DebugGame _game = new DebugGame(Assets);

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void InteractionsAreRecordedIntoTheSnapshotAndRevertToGoesBackToTheFirst()
        {
            _game.StartGame("snap_desk");
            var control = ServiceLocator.GetService<IGameControl>();
            // The asset's Properties are edited directly between the two interactions, so only the
            // second record sees Found set to true.
            var key = ServiceLocator.GetService<AssetPool>().GetAssetById("itm_key");
            control.Interact("use", key.GetComponent<IInteractionComponent>());
            key.Properties["Found"] = "true";
            control.Interact("use", key.GetComponent<IInteractionComponent>());

            Frames.Press(KeyCode.F12);
            // Single requires exactly one snapshot folder, which holds because DebugGame gives
            // each test a fresh home folder.
            var folder = Directory.GetDirectories(Path.Combine(_game.HomeFolder, "Documents", "BlackMirror", "snapshots")).Single();
            XElement records;
            // The recording is a zip whose "data" entry is XML. Both the zip and the entry stream
            // are disposed before the game resumes.
            using (var zip = ZipFile.Read(Path.Combine(folder, "gameplay.rec")))
            using (var data = zip["data"].OpenReader())
            {
                records = XElement.Load(data);
            }
            // Return with no description closes the snapshot and resumes the game
            Frames.Run(6);
            Frames.Press(KeyCode.Return);
            var recorder = ServiceLocator.GetService<IGameplayRecorder>();
            // The revert runs asynchronously. Waiting until MaySave is true again is taken as the
            // sign that it has completed.
            recorder.RevertTo(recorder.Records.Last());
            Frames.Until(() => control.MaySave);

            Assert.Equal(new[] { "itm_key", "itm_key" }, records.Elements("record").Select(r => (string)r.Attribute("assetId")));
            Assert.Equal("cls_desk", (string)records.Element("record").Element("contexts").Element("context").Attribute("assetId"));
            Assert.Equal("chr_david", (string)records.Element("record").Element("activePlayer").Attribute("assetId"));
            // Single requires exactly one modification for itm_key in the first record, and its
            // Found property must read "true".
            var newest = records.Element("record").Element("modifications").Elements("modification").Single(m => (string)m.Attribute("assetId") == "itm_key");
            Assert.Equal("true", newest.Elements("property").Single(p => (string)p.Attribute("name") == "Found").Value);
            Assert.Null(records.Elements("record").Last().Element("modifications"));
            Assert.Equal("false", key.Properties["Found"]);
            Assert.Equal(new[] { "cls_desk" }, control.CurrentContexts.Select(c => c.Owner.Id));
        }
    }
}
