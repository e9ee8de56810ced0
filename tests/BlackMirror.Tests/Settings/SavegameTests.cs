/*
 * Takes the savegame manager through create, overwrite, delete, three autosaves and a save that is
 * too large. After each step the test waits frames until the effect shows, since storage work
 * finishes on later frames. It then checks the files on disk, the entry list, the corruption
 * notification and the XML of the save that is kept. A symbolic link that points nowhere gives the
 * storage one file it can't read. Of the manual saves, only Second should remain: First is deleted
 * and Huge is never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Settings
{
    public class SavegameTests : IDisposable
    {
        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void SavegamesHoldTheGameStateAndAreCreatedOverwrittenDeletedAndLimitedOnTheStorage()
        {
            Directory.CreateDirectory(_userFolder);
            // an entry the storage can't read
            File.CreateSymbolicLink(Path.Combine(_userFolder, "Broken.ksg"), Path.Combine(_userFolder, "gone"));
            Session.Start(GameStart.DataFolder, _userFolder);
            Session.WaitForServices();
            Session.LoadLogic();
            Session.EnterMenu("Ingame");
            Session.StartGame("snap_new");
            var savegames = (SavegameManager)ServiceLocator.GetService<ISavegameManager>();
            var key = ServiceLocator.GetService<AssetPool>().GetAssetById("itm_key");
            // Set before any save, so the saved XML carries "true" rather than the package's
            // "false".
            key.Properties["Found"] = "true";

            savegames.CreateSavegame("First");
            Frames.Until(() => savegames.Entries.Count() == 1);
            savegames.CreateSavegame("Second");
            Frames.Until(() => savegames.Entries.Count() == 2);
            var first = savegames.Entries.Single(s => s.Name == "First");
            savegames.OverwriteSavegame(first);
            // Overwriting makes First the newest savegame; waiting on that confirms the rewrite
            // finished before First is deleted.
            Frames.Until(() => savegames.GetNewestSavegame() == first);
            savegames.DeleteSavegame(first);
            Frames.Until(() => savegames.Entries.Count() == 1);
            // Three autosaves end as two autosave files on disk, which the final listing checks.
            for (var i = 0; i < 3; i++)
            {
                savegames.CreateAutosave();
                Frames.Until(() => !savegames.AutosavePending && !savegames.AutosaveInProgress);
            }
            // 4 × 1024 × 1024 = 4,194,304 characters make the save fail with FileTooLarge, so
            // Huge.ksg never appears.
            key.Properties["Found"] = new string('x', 4 * 1024 * 1024);
            savegames.CreateSavegame("Huge");
            Frames.Until(() => GameStart.Log.Contains("Savegame result: FileTooLarge"));

            // Ordinal order puts uppercase names first, and "autosave (2).ksa" before
            // "autosave.ksa" because a space (0x20) sorts before a dot (0x2E).
            Assert.Equal(new[] { "Broken.ksg", "Second.ksg", "autosave (2).ksa", "autosave.ksa" }, Directory.GetFiles(_userFolder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            // Broken does not appear in the entry list even though its file is still on disk.
            Assert.Equal(new[] { "Second", "autosave", "autosave" }, savegames.Entries.Select(s => s.Name));
            Assert.Contains("One or more of your savegames are corrupted and could not be loaded.", NotificationTexts());

            var saved = XElement.Load(Path.Combine(_userFolder, "Second.ksg"));
            Assert.Equal("Second", (string)saved.Attribute("name"));
            Assert.Equal("1.0", (string)saved.Attribute("gameVersion"));
            Assert.True(long.Parse((string)saved.Attribute("playedTime")) > 0);
            // The screenshot is base64 text, and its first four decoded bytes must be the PNG
            // signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Convert.FromBase64String(saved.Element("screenshot").Value).Take(4));
            Assert.Equal("cls_desk", (string)saved.Element("contexts").Element("context").Attribute("assetId"));
            Assert.Equal("chr_david", (string)saved.Element("activePlayer").Attribute("assetId"));
            Assert.Equal("cam_desk", (string)saved.Element("activeCamera").Attribute("cameraId"));
            // Second was written before the huge value was set, so its only asset entry holds
            // "true".
            Assert.Equal("<asset assetId=\"itm_key\"><property name=\"Found\">true</property></asset>", saved.Element("assets").Elements().Single().ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The predicate records each text and returns false, so every notification is read and
        /// left in place.
        /// </summary>
        private static List<string> NotificationTexts()
        {
            var texts = new List<string>();
            ServiceLocator.GetService<INotificationManager>().RemoveAllNotifications(n =>
            {
                texts.Add(n.GetText());
                return false;
            });
            return texts;
        }
    }
}
