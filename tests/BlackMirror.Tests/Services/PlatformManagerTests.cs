/*
 * Runs the desktop platform toolkit against the persistent data folder. A file placed there
 * beforehand must show up as a storage entry, and a save entry's create, override and delete are
 * checked against the file on disk. The test then sets rich presence, two statistics and an
 * achievement, the last through the message bus, and checks the game log and the statistics.txt
 * file. Each storage call reports through a callback, and the test waits on a flag set there
 * before the next step.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.PlatformToolkit.Storage;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Services
{
    public class PlatformManagerTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheDesktopToolkitKeepsStorageEntriesAsFilesAndKeepsStatisticsAndAchievements()
        {
            GameStart.Start();
            var userFolder = UnityEngine.Application.persistentDataPath;
            Directory.CreateDirectory(userFolder);
            // Written before the toolkit reports its data, so this existing file counts among the
            // entries.
            File.WriteAllText(Path.Combine(userFolder, "notes.dat"), "kept");
            var bus = ServiceLocator.GetService<IMessageBus>();
            var toolkitInitialized = false;
            var dataUpdated = false;
            bus.Subscribe<PlatformToolkitInitializedMessage>(m => toolkitInitialized = true);
            bus.Subscribe<PlatformToolkitDataUpdatedMessage>(m => dataUpdated = true);
            var platform = ServiceLocator.GetService<IPlatformManager>();
            // Only the data-updated message is awaited; the initialized flag is asserted at the
            // end.
            Frames.Until(() => dataUpdated);
            var storage = platform.Storage;
            var file = Path.Combine(userFolder, "Chapter 1.ksg");

            StorageEntry created = null;
            storage.Create("Chapter 1", "ksg", Encoding.UTF8.GetBytes("first"), (e, r) => created = e);
            Frames.Until(() => created != null);
            // Name and extension are joined and then sorted, so the expected list is "Chapter
            // 1.ksg", "notes.dat" whatever order the listing has.
            var listed = storage.Entries.Select(e => e.FileName + "." + e.Extension).OrderBy(n => n).ToList();
            var overridden = false;
            // The override counts only if its result is OK, and the file is then expected to hold
            // "second".
            storage.Override("Chapter 1", created, Encoding.UTF8.GetBytes("second"), (e, r) => overridden = r == AbstractStorageModule.OverrideResult.OK);
            Frames.Until(() => overridden);
            var overriddenText = File.ReadAllText(file);
            var deleted = false;
            storage.Delete(created, (e, r) => deleted = r == AbstractStorageModule.DeleteResult.OK);
            Frames.Until(() => deleted);
            platform.User.SetRichPresence("chapter_1");
            platform.Statistics.SetStat("Walked", 1.5f);
            // The int stat is set to 1 twice and is expected as 2 in the file, while the float
            // Walked is expected as set, 1.5.
            platform.Statistics.SetStat("DialogueHeard", 1);
            platform.Statistics.SetStat("DialogueHeard", 1);
            // A temporary asset supplies the achievement component the message carries, without
            // loading any package.
            var achievement = ServiceLocator.GetService<AssetPool>().CreateTemporaryAsset("ach_first_steps").GetOrCreateComponent<IAchievementComponent>();
            bus.Publish(new AchievementUnlockedMessage(this, achievement));
            Frames.Run(1);

            Assert.True(toolkitInitialized);
            Assert.Equal(new[] { "Chapter 1.ksg", "notes.dat" }.ToList(), listed);
            Assert.Equal("second", overriddenText);
            Assert.False(File.Exists(file));
            Assert.Equal(new[] { "notes" }.ToList(), storage.Entries.Select(e => e.FileName).ToList());
            Assert.Contains("[kAPT] Rich presence: chapter_1", GameStart.Log);
            // Each line of statistics.txt holds tab-separated fields: a kind, a name and, for
            // statistics, a value.
            var statistics = File.ReadAllLines(Path.Combine(userFolder, "statistics", "statistics.txt"));
            Assert.Contains("float\tWalked\t1.5", statistics);
            Assert.Contains("int\tDialogueHeard\t2", statistics);
            Assert.Contains("achievement\tach_first_steps", statistics);
        }
    }
}
