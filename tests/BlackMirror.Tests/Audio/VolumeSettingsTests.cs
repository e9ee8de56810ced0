/*
 * Checks the audio settings. The five keys are registered in order, and Apply sets the mixer
 * parameters in decibels as 20·log10 of the linear value. The speaker mode switches from 5.1 to
 * stereo when "audiomode" is False.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class VolumeSettingsTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void AudioSettingsSetTheMixerVolumesInDecibelsAndTheSpeakerMode()
        {
            var game = new AudioGame();
            game.Start();
            var config = ServiceLocator.GetService<IConfig>();
            var speakerModeAtStart = AudioSettings.speakerMode;

            config.SetValue("vol_music", "0.5");
            config.SetValue("vol_sfx", "0");
            config.SetValue("audiomode", "False");
            config.Apply();

            var keys = config.GetRegisteredSettingsByCategory(SettingsCategory.Audio).Select(s => s.Key);
            Assert.Equal(new[] { "vol_master", "vol_music", "vol_speech", "vol_sfx", "audiomode" }, keys);
            // Master and speech were not set, so their value 0.8 gives 20·log10(0.8) ≈ -1.938 dB.
            // Music at 0.5 gives ≈ -6.021 dB.
            Assert.Equal(20f * Mathf.Log10(0.8f), game.Volume("Master_Config"), 3);
            Assert.Equal(20f * Mathf.Log10(0.8f), game.Volume("Speech_Config"), 3);
            Assert.Equal(20f * Mathf.Log10(0.5f), game.Volume("Music_Config"), 3);
            // log10(0) is minus infinity, so a zero volume is expected to land at -80 dB instead.
            Assert.Equal(-80f, game.Volume("Sfx_Config"));
            Assert.Equal(AudioSpeakerMode.Mode5point1, speakerModeAtStart);
            Assert.Equal(AudioSpeakerMode.Stereo, AudioSettings.speakerMode);
        }
    }
}
