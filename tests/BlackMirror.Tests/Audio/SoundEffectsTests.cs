/*
 * Checks sound effects played by "sfx@" name on sources taken from "DefaultAudioSource_pool". Game
 * sounds route to the "Sfx" mixer group and UI sounds to "UI", and a collection name plays its
 * members. A menu pause holds game sounds but not UI sounds. Sources go back to the pool when
 * done, so later plays reuse them instead of adding children. A name that can't be found gives
 * null and takes no source.
 */
using System;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class SoundEffectsTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void SoundsPlayOnPooledSourcesThatPauseWithTheGameButUiSoundsAndGoBackToTheirPool()
        {
            var game = new AudioGame();
            game.AddClip(AudioGame.PackageBundle, "door", 1f);
            game.AddClip(AudioGame.PackageBundle, "click", 0.2f);
            // A collection of two members, so two plays of "sfx@steps" are expected to cover both.
            game.AddCollection(AudioGame.PackageBundle, "steps", "step_a", "step_b");
            game.Start();
            var timeScale = ServiceLocator.GetService<ITimeScaleManager>();
            var sound = (SoundManager)game.Sound;

            var door = game.Sound.PlaySound("sfx@door", null, null);
            var doorGroup = door.Source.outputAudioMixerGroup.name;
            sound.PlaySoundAtPosition("sfx@steps", null, null, new Vector3(1, 0, 2));
            sound.PlaySoundAtPosition("sfx@steps", null, null, new Vector3(1, 0, 2));
            var pool = GameObject.Find("DefaultAudioSource_pool");
            // The door source is left out so only the steps remain, and sorting makes the check
            // independent of the pool's child order.
            var steps = pool.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying && s != door.Source)
                .Select(s => s.clip.name + " at " + s.transform.position).OrderBy(s => s).ToList();
            var click = game.Sound.PlayUISound(UISoundType.ClickDefault);
            var clickGroup = click.Source.outputAudioMixerGroup.name;
            timeScale.Pause(PauseCause.Menu);
            game.Sound.FadeSfx(0.5f, false);
            Frames.Run(30);
            // The door started just before the pause and no frame ran unpaused, so its time is
            // expected to stay at 0.
            var doorTimeInPause = door.Source.time;
            // UI sounds keep running during the pause. The 0.2 s click has ended, so the same
            // playback object is expected back from the pool.
            var clickInPause = game.Sound.PlayUISound(UISoundType.ClickDefault);
            timeScale.Resume(PauseCause.Menu);
            // After 70 more frames every earlier sound is expected to have ended, so the three
            // plays below reuse pooled sources.
            Frames.Run(70);
            game.Sound.PlaySound("sfx@door", null, null);
            sound.PlaySoundAtPosition("sfx@steps", null, null, Vector3.zero);
            sound.PlaySoundAtPosition("sfx@steps", null, null, Vector3.zero);

            Assert.Equal("Sfx", doorGroup);
            Assert.Equal("UI", clickGroup);
            Assert.Equal(new[] { "step_a at " + new Vector3(1, 0, 2), "step_b at " + new Vector3(1, 0, 2) }, steps);
            Assert.Equal(0f, doorTimeInPause);
            Assert.Same(click, clickInPause);
            Assert.Same(game.LoadingSnapshot, game.Mixer.CurrentSnapshot);
            // Three children match the three sounds that ran together at most, so no extra sources
            // were created for the second round.
            Assert.Equal(3, pool.transform.childCount);
        }

        [Fact]
        public void SoundsThatAreNotFoundGiveNullAndLeaveTheirItemInThePool()
        {
            var game = new AudioGame();
            game.AddClip(AudioGame.PackageBundle, "door", 1f);
            game.Start();
            var sound = (SoundManager)game.Sound;

            // Each missing name must return null without keeping a pool item, so the door below
            // finds the pool's one child free.
            var missing = game.Sound.PlaySound("sfx@missing", null, null);
            sound.PlaySoundAtPosition("sfx@missing", null, null, Vector3.zero);
            var missingUiSound = game.Sound.PlayUISound(UISoundType.ClickDefault);
            var door = game.Sound.PlaySound("sfx@door", null, null);

            Assert.Null(missing);
            Assert.Null(missingUiSound);
            Assert.True(door.Source.isPlaying);
            Assert.Equal(1, GameObject.Find("DefaultAudioSource_pool").transform.childCount);
        }
    }
}
