/*
 * Integration tests for the settings screen and its setting widgets: each test builds a Gui, opens
 * it, drives it with clicks, key presses and frame steps, then checks the widgets, the IConfig
 * values and the audio mixer or screen state. xUnit makes a new instance for every test and calls
 * Dispose after it, so PlayerLoop is reset between tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.SettingWidgets;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class SettingsTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Registers the settings screen, its three widget prefabs and the saving indicator. Tests
        /// call it before gui.Open so the prefabs are in place when the screen opens.
        /// </summary>
        private static SettingsScreenViewModel SettingsScreen(Gui gui)
        {
            var settings = gui.Screen<SettingsScreenViewModel>("Settings");
            var slider = Gui.Prefab<FloatScrollbarSettingWidget>("Slider");
            // A Unity Scrollbar with 11 steps snaps its 0 to 1 value to multiples of 0.1, which
            // gives the exact 0.9 asserted for vol_master.
            slider.Scrollbar.numberOfSteps = 11;
            settings.SliderPrefab = slider;
            settings.BoolPrefab = Gui.Prefab<BoolSettingWidget>("Switch");
            settings.OptionsPrefab = Gui.Prefab<StringArraySettingWidget>("Options");
            gui.Screen<SavingIndicatorViewModel>("Saving");
            return settings;
        }

        [Fact]
        public void TheSettingsScreenOffersTheRegisteredSettingsByCategoryAndSavesWhatTheArrowKeysChanged()
        {
            var gui = new Gui();
            var settings = SettingsScreen(gui);
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            gui.Open();
            var config = ServiceLocator.GetService<IConfig>();

            Gui.Click(Gui.MainMenuButton(mainMenu, "Settings"));
            gui.Until("MainMenu.Settings");
            var audio = settings.AudioSettingsContainer.GetComponentsInChildren<AbstractSettingWidget>().Select(w => w.SettingName).ToList();
            // Quality widgets are compared by type name, not by setting name, so the test pins the
            // widget kind used for each of the first three entries.
            var quality = settings.QualitySettingsContainer.GetComponentsInChildren<AbstractSettingWidget>().Select(w => w.GetType().Name).ToList();
            Frames.Press(KeyCode.RightArrow);
            Frames.Press(KeyCode.Return);
            gui.Until("MainMenu.List");

            // Take(4) checks only the order of the first four audio settings; more may follow.
            Assert.Equal(new[] { "vol_master", "vol_music", "vol_speech", "vol_sfx" }, audio.Take(4));
            Assert.Equal(new[] { "StringArraySettingWidget", "FloatScrollbarSettingWidget", "StringArraySettingWidget" }, quality.Take(3));
            Assert.Equal(0.9f, float.Parse(config.GetSetting("vol_master").PersistentValue, CultureInfo.InvariantCulture), 3);
            float volume;
            ((SoundManager)ServiceLocator.GetService<ISoundManager>()).AudioSettings.MasterGroup.audioMixer.GetFloat(SoundManager.PARAM_VOL_MASTER, out volume);
            // The mixer is expected to hold the linear volume as decibels: 20 × log10(0.9) ≈
            // -0.915.
            Assert.Equal(20f * Mathf.Log10(0.9f), volume, 3);
            Assert.False(settings.gameObject.activeSelf);
        }

        [Fact]
        public void TheResolutionSettingOffersTheScreensResolutionsAndTheChosenOneIsSetAndKeptAfterARestart()
        {
            // A fresh temporary user folder per run lets the second Gui read only what the first
            // one saved; the folder is deleted at the end.
            var userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));
            var gui = new Gui(userFolder);
            var settings = SettingsScreen(gui);
            var mainMenu = gui.Root.GetComponentInChildren<MainMenuViewModel>(true);
            gui.Open();

            Gui.Click(Gui.MainMenuButton(mainMenu, "Settings"));
            gui.Until("MainMenu.Settings");
            var resolution = settings.QualitySettingsContainer.GetComponentsInChildren<StringArraySettingWidget>().Single(w => w.SettingName == "gfx_resolution");
            var offered = resolution.PossibleValues.ToList();
            var current = resolution.CurrentValue;
            // A pointer-down on the widget followed by Return changes the resolution from 1920 x
            // 1080 to 1280 x 720, as the asserts below expect.
            ExecuteEvents.Execute<IPointerDownHandler>(resolution.gameObject, h => h.OnPointerDown(new PointerEventData(EventSystem.current)));
            Frames.Press(KeyCode.Return);
            gui.Until("MainMenu.List");
            var chosen = Screen.currentResolution.ToString();
            // A second Gui on the same folder acts as a restart, so the Screen.width check shows
            // that the chosen resolution is kept.
            new Gui(userFolder).Open();

            Assert.Equal(new[] { "1280 x 720 @ 60Hz", "1920 x 1080 @ 60Hz" }, offered);
            Assert.Equal("1920 x 1080 @ 60Hz", current);
            Assert.Equal("1280 x 720 @ 60Hz", chosen);
            Assert.Equal(1280, Screen.width);
            Directory.Delete(userFolder, true);
        }

        [Fact]
        public void ASliderNamedInTheSceneShowsItsSettingAndWritesTheValueItsPositionStandsForBetweenItsBounds()
        {
            var gui = new Gui();
            gui.Open();
            var gamma = ServiceLocator.GetService<IConfig>().GetSetting<FloatConfigSetting>("gamma");

            var brightness = gui.Add<FloatSliderSettingWidget>("Brightness", false);
            brightness.SettingName = "gamma";
            brightness.Min = 0.25f;
            brightness.Max = 0.75f;
            brightness.gameObject.SetActive(true);
            Frames.Run(1);
            var shown = brightness.Slider.value;
            // Slider positions map linearly onto Min to Max: 0.25 + 0.2 × (0.75 − 0.25) = 0.35,
            // the value asserted for gamma.
            brightness.Slider.value = 0.2f;

            Assert.Equal(0.5f, shown, 3);
            Assert.Equal(0.35f, gamma.FloatValue, 3);
        }

        [Fact]
        public void ADestroyedSettingWidgetNoLongerFollowsItsSetting()
        {
            var gui = new Gui();
            gui.Open();
            var gamma = ServiceLocator.GetService<IConfig>().GetSetting<FloatConfigSetting>("gamma");
            var brightness = gui.Add<FloatSliderSettingWidget>("Brightness", false);
            brightness.SettingName = "gamma";
            brightness.gameObject.SetActive(true);
            Frames.Run(1);
            var shown = brightness.Slider.value;

            UnityEngine.Object.Destroy(brightness.gameObject);
            // Unity destroys objects at the end of the frame, so one frame must run before the
            // setting changes, or the widget would still react.
            Frames.Run(1);
            gamma.Value = "1";

            // The slider must keep the value it showed before it was destroyed, even though gamma
            // is now "1".
            Assert.Equal(shown, brightness.Slider.value);
        }
    }
}
