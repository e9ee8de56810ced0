/*
 * Checks that pause causes stack up. After pausing for Menu and Notification and resuming Menu,
 * the game must stay paused, with time scale 0 and a sound that has not played. Resuming
 * Notification must bring back time scale 1 and let the sound play. Every GamePauseChangedMessage
 * is recorded, so the test can check that none said unpaused while a cause remained and that the
 * last one says unpaused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Services
{
    public class TimeScaleManagerTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheGameStaysPausedUntilEveryCauseIsResumedAndTheSoundsPauseWithIt()
        {
            GameStart.Start();
            var timeScale = ServiceLocator.GetService<ITimeScaleManager>();
            var sounds = (SoundManager)ServiceLocator.GetService<ISoundManager>();
            // Prefabs are set and the playback item is taken only once the sound manager is
            // initialized.
            Frames.Until(() => sounds.IsInitialized);
            var pauses = new List<bool>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<GamePauseChangedMessage>(m => pauses.Add(m.IsPaused));
            var prefab = new GameObject("AudioSource2D");
            prefab.AddComponent<AudioSource>();
            sounds.AudioSettings.AudioSourcePrefabs = new[] { prefab };
            // The item is looked up by the prefab's name, AudioSource2D.
            var item = sounds.GetPlaybackItem("AudioSource2D");
            // Ten seconds of silence is long enough to still be playing after the 30 frames that
            // follow the resume.
            item.Activate(Clip(10f));

            timeScale.Pause(PauseCause.Menu);
            timeScale.Pause(PauseCause.Notification);
            timeScale.Resume(PauseCause.Menu);
            Frames.Run(30);
            // The test expects IsPaused(None) to be true while Notification is still paused, yet
            // IsPaused(Notification) to be false.
            var pausedWhileNotified = timeScale.IsPaused(PauseCause.None);
            var pausedForOtherCauses = timeScale.IsPaused(PauseCause.Notification);
            var timeScaleWhilePaused = Time.timeScale;
            // A source that had played at all would either be playing or have moved its time past
            // zero.
            var soundPlayedWhilePaused = item.Source.isPlaying || item.Source.time > 0f;
            var messagesWhilePaused = pauses.ToList();
            timeScale.Resume(PauseCause.Notification);
            Frames.Run(30);

            Assert.True(pausedWhileNotified);
            Assert.False(pausedForOtherCauses);
            Assert.Equal(0f, timeScaleWhilePaused);
            Assert.False(soundPlayedWhilePaused);
            Assert.False(timeScale.IsPaused(PauseCause.None));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(item.Source.isPlaying);
            Assert.All(messagesWhilePaused, Assert.True);
            Assert.False(pauses.Last());
        }

        private static AudioClip Clip(float seconds)
        {
            return AudioClip.LoadWav("silence", Audio.AudioGame.Wav(seconds, 0f));
        }
    }
}
