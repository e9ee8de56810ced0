/*
 * Checks music on the single "## music ##" AudioSource. The tests drive it through location
 * context changes, PlayMusic requests with a priority, StopMusic and the queue. Requests compete
 * by priority, and a higher one takes over with a fade. A track that can't be found ends and lets
 * the queued track follow. Describe reduces the source to clip name, mixer group and loop state so
 * each step can be compared as one string.
 */
using System;
using GalsaNia.Audio;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class MusicTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheLocationsMusicPlaysOnEveryContextChangeAndGivesWayToMusicOfHigherPriority()
        {
            var game = new AudioGame();
            game.AddMusic("hall", 2f);
            game.AddMusic("puzzle", 2f);
            game.Start();
            game.AddPlayer("player", Vector3.zero);
            var request = new GameObject("Music Request").AddComponent<MusicRequest>();
            request.musicId = "hall";
            var music = GameObject.Find("## music ##").GetComponent<AudioSource>();

            // One frame first, before the first context change starts the hall music.
            Frames.Run(1);
            game.ChangeContext("hall");
            Frames.Run(40);
            var inHall = Describe(music);
            // Priority 101 beats the hall music; the false flag is what the later "once" result
            // shows.
            game.Sound.PlayMusic(101, "puzzle", null, 1f, false);
            Frames.Run(30);
            // Sampled partway through the change to puzzle, where the assert expects a volume near
            // half.
            var volumeInFade = music.volume;
            Frames.Run(70);
            // Priority 50 is lower than 101, so puzzle must keep playing, as inPuzzle checks.
            game.Sound.PlayMusic(50, "hall", null, 0f, true);
            Frames.Run(2);
            var inPuzzle = Describe(music);
            game.Sound.StopMusic(0f);
            Frames.Run(2);
            var stopped = Describe(music);
            // After a stop, a fresh context change is expected to start the location's music
            // again, looped.
            game.ChangeContext("hall");
            Frames.Run(40);

            Assert.Equal("hall Music loop", inHall);
            Assert.InRange(volumeInFade, 0.4f, 0.6f);
            Assert.Equal("puzzle Music once", inPuzzle);
            Assert.Equal("none", stopped);
            Assert.Equal("hall Music loop", Describe(music));
        }

        [Fact]
        public void ARequestMadeBeforeTheQueuedMusicStartsCompetesWithItByPriority()
        {
            var game = new AudioGame();
            game.AddMusic("theme", 2f);
            game.AddMusic("puzzle", 2f);
            game.AddMusic("hall", 2f);
            game.Start();

            // All three requests are made in the same frame, before any of them starts. The
            // highest priority, 101 for puzzle, must win over 100 and 50, whatever order they were
            // made in.
            game.Sound.PlayMusic(100, "theme", null, 0f, true);
            game.Sound.PlayMusic(101, "puzzle", null, 0f, true);
            game.Sound.PlayMusic(50, "hall", null, 0f, true);
            Frames.Run(3);

            Assert.Equal("puzzle Music loop", Describe(GameObject.Find("## music ##").GetComponent<AudioSource>()));
        }

        [Fact]
        public void MusicThatIsNotFoundEndsAndTheQueuedMusicFollows()
        {
            var game = new AudioGame();
            game.AddMusic("credits", 2f);
            game.Start();

            game.Sound.PlayMusic(100, "missing", null, 0f, true);
            ((SoundManager)game.Sound).EnqueueMusic("credits", null);
            Frames.Run(5);

            Assert.Equal("credits Music once", Describe(GameObject.Find("## music ##").GetComponent<AudioSource>()));
        }

        private static string Describe(AudioSource source)
        {
            // Checked first, so a stopped source is reported as "none" whatever clip it still
            // holds.
            if (!source.isPlaying)
            {
                return "none";
            }
            return source.clip.name + " " + source.outputAudioMixerGroup.name + (source.loop ? " loop" : " once");
        }
    }
}
