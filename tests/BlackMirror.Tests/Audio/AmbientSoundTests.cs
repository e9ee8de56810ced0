using System;
using System.Collections.Generic;
using GalsaNia.Audio;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class AmbientSoundTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void AnAmbientSourceKeepsPlayingClipsOfItsCollectionWithoutRepeatingOne()
        {
            var collection = ScriptableObject.CreateInstance<AudioCollection>();
            foreach (var name in new[] { "crickets", "owl", "wind" })
            {
                collection.entries.Add(new AudioCollectionEntry { clip = AudioClip.LoadWav(name, AudioGame.Wav(0.3f, 0.5f)), chance = 0.5f });
            }
            collection.RandomSilence = new MinMaxEnabled();
            collection.RandomVolume = new MinMaxEnabled { Enabled = true, Min = 0.5f, Max = 0.7f };
            collection.RandomPitch = new MinMaxEnabled();
            collection.CustomSettings = new SettingsOverride();
            var ambience = new GameObject("Ambience");
            ambience.SetActive(false);
            var source = ambience.AddComponent<AudioSource>();
            var collectionSource = ambience.AddComponent<AudioCollectionSource>();
            collectionSource.collection = collection;
            collectionSource.randomBreak = new MinMaxEnabled();
            ambience.SetActive(true);
            Frames.Run(2);

            var clips = new List<string>();
            var silentFrames = 0;
            for (var frame = 0; frame < 120; frame++)
            {
                Frames.Run(1);
                if (clips.Count == 0 || clips[clips.Count - 1] != source.clip.name)
                {
                    clips.Add(source.clip.name);
                }
                silentFrames += source.isPlaying ? 0 : 1;
            }

            Assert.InRange(clips.Count, 5, 9);
            Assert.Equal(0, silentFrames);
            Assert.InRange(source.volume, 0.5f, 0.7f);
            for (var i = 1; i < clips.Count; i++)
            {
                Assert.NotEqual(clips[i - 1], clips[i]);
            }
        }
    }
}
