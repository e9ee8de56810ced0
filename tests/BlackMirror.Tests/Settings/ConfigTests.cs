/*
 * Runs the game in a session against a fresh user folder and checks the settings cycle for five
 * keys. Temporary changes send messages, and Apply sends one ConfigChangedMessage marking all five
 * keys as changed, after which config.cfg appears. Revert undoes a change that was not applied. A
 * restart reads the stored values back, except shadow quality, which was edited to ultra on disk
 * and comes back as high. SetToDefaults then brings back every default. Dispose resets the player
 * loop and deletes the user folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Settings
{
    public class ConfigTests : IDisposable
    {
        private static readonly string[] Keys = { "gamma", "shadow_quality", "lang_subtitles", "vol_music", "invert_y" };

        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void AppliedSettingsAreReadBackOnRestartUnlessUnreadableAndRevertAndDefaultsUndoChanges()
        {
            var config = StartGame();
            var tempChanges = new List<string>();
            var applied = new List<ConfigChangedMessage>();
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.Subscribe<ConfigTempChangedMessage>(m => tempChanges.Add(m.Key + "=" + m.NewValue));
            bus.Subscribe<ConfigChangedMessage>(applied.Add);
            var stored = Path.Combine(_userFolder, "config.cfg");

            SetValues(config, "0.8", "low", "False", "0.3", "True");
            config.Apply();
            config.GetSetting("gamma").Value = "0.1";
            // Revert sends gamma back to the applied 0.8, so the temporary change messages end
            // with gamma=0.1 and then gamma=0.8.
            config.Revert();
            Frames.Until(() => File.Exists(stored));
            // Swaps the stored shadow quality value by matching the element text ">low<".
            File.WriteAllText(stored, File.ReadAllText(stored).Replace(">low<", ">ultra<"));
            var restarted = StartGame();
            var readBack = Keys.Select(k => restarted.GetSetting(k).Value).ToList();
            restarted.SetToDefaults();

            Assert.Equal(new[] { "gamma=0.8", "shadow_quality=low", "lang_subtitles=False", "vol_music=0.3", "invert_y=True", "gamma=0.1", "gamma=0.8" }, tempChanges);
            // Keys are filtered through IsValueChanged, and matching the full key list means every
            // key changed.
            Assert.Equal(Keys, Keys.Where(applied.Single().IsValueChanged));
            Assert.Equal(new[] { "0.8", "high", "False", "0.3", "True" }, readBack);
            Assert.Equal(new[] { "0.5", "high", "True", "0.8", "False" }, Keys.Select(k => restarted.GetSetting(k).Value));
        }

        private IConfig StartGame()
        {
            Session.Start(GameStart.DataFolder, _userFolder);
            Session.WaitForServices();
            return ServiceLocator.GetService<IConfig>();
        }

        private static void SetValues(IConfig config, params string[] values)
        {
            // Values are paired with Keys by index, so exactly five must be passed, in the same
            // order.
            for (var i = 0; i < Keys.Length; i++)
            {
                config.GetSetting(Keys[i]).Value = values[i];
            }
        }
    }
}
