/*
 * Checks that switching the text language re-localizes a view model already registered, that only
 * language folders with a readable info.json are offered, and that an unknown key returns the
 * default passed in. Each test instance works on its own copy of the shipped data folder, and the
 * constructor adds a German folder and a French folder with an empty info.json to that copy. The
 * test starts the session, registers a view model before the services settle, waits until the view
 * model can be found, reads the English text and only then applies "de". Dispose resets the player
 * loop and deletes both temporary folders.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Settings
{
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// A new GUID in each folder name gives every test instance folders that no other run uses.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "bm-data-" + Guid.NewGuid().ToString("N"));
        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        public LocalizationTests()
        {
            // The shipped data is copied first so the added languages sit beside the shipped ones
            // and the shipped folder itself is never written to.
            Copy(GameStart.DataFolder, _dataFolder);
            Directory.CreateDirectory(Path.Combine(_dataFolder, "lang", "de"));
            File.WriteAllText(Path.Combine(_dataFolder, "lang", "de", "info.json"), "{ \"SystemLanguage\": 15, \"Name\": \"Deutsch\", \"Speech\": false }");
            // Only ui_confirm gets a German text, which leaves ui_cancel without one for the
            // fallback check below.
            File.WriteAllText(Path.Combine(_dataFolder, "lang", "de", "loca.csv"), "ui_confirm;Bestätigen\n");

            // a language whose info.json is empty is left out
            Directory.CreateDirectory(Path.Combine(_dataFolder, "lang", "fr"));
            File.WriteAllText(Path.Combine(_dataFolder, "lang", "fr", "info.json"), string.Empty);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_dataFolder, true);
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void ChangingTheTextLanguageRelocalizesTheViewModelsAndMissingKeysFallBackToTheDefaultText()
        {
            Session.Start(_dataFolder, _userFolder);
            var intro = Session.ViewModel<IntroTextViewModel>("IntroText");
            intro.LocaKey = "ui_confirm";
            // The label is attached before the services settle, so the German text written on
            // re-localization lands in this Text.
            intro.Label = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
            Session.WaitForServices();
            var config = ServiceLocator.GetService<IConfig>();
            var localization = ServiceLocator.GetService<ILocalizationService>();
            // Waits until the registry returns this exact instance; otherwise the language change
            // could run before the view model is known.
            Frames.Until(() => ViewModel.Find("IntroText") == intro);
            // Read before the switch so the assertion below can prove that English was active at
            // first.
            var english = localization.LocalizeString("ui_confirm");

            config.GetSetting("lang_text").Value = "de";
            config.Apply();

            Assert.Equal(new[] { "de", "en" }, config.GetSetting("lang_text").PossibleValues.OrderBy(l => l));
            Assert.True(config.HasSetting("lang_speech") && config.HasSetting("lang_subtitles"));
            Assert.Equal("Confirm", english);
            Assert.Equal("Bestätigen", intro.Label.text);
            // ui_cancel has no German entry, so the default given as the second argument is
            // returned.
            Assert.Equal("Cancel", localization.LocalizeString("ui_cancel", "Cancel"));
        }

        /// <summary>
        /// Copies the files at each level and then each subfolder into a folder of the same name.
        /// File.Copy is called without overwrite, so it throws if a target file already exists.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var folder in Directory.GetDirectories(from))
            {
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }
}
