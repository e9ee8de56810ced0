/*
 * Checks the vision module's sounds. Activation plays an enter sound and two loops at the origin,
 * and a beacon sound plays at the hotspot. The slowdown and timeout values set the loop volumes.
 * Deactivation stops the loops and plays an exit sound. The second test runs the same calls
 * without clips and expects nothing to play.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class VisionSoundTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void VisionLoopsFollowTheIntensitiesWithSoundsOnEnteringAndLeavingTheSlowdown()
        {
            var game = new AudioGame();
            foreach (var name in new[] { "vision_loop", "vision_timeout", "vision_enter", "vision_exit", "beacon" })
            {
                game.AddClip(AudioGame.PackageBundle, name, 2f);
            }
            game.Start();
            var vision = game.Sound.VisionModule;
            var hotspot = new GameObject("Hotspot").transform;
            hotspot.position = new Vector3(3, 0, 4);

            vision.VisionActivated();
            vision.UpdateSlowdown(0.65f);
            // With these inputs both loops are expected at volume 0.50.
            vision.UpdateTimeout(0.625f);
            vision.BeaconActivated(hotspot);
            Frames.Run(1);
            var inVision = AudioGame.Playing();
            // Only looping sources are read, and the invariant culture keeps the decimal point the
            // same on every machine.
            var volumes = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.loop).Select(s => s.clip.name + " " + s.volume.ToString("0.00", CultureInfo.InvariantCulture)).OrderBy(v => v).ToList();
            vision.UpdateSlowdown(0.1f);
            // Lowering the slowdown and then deactivating must stop both loops, while the 2 s
            // enter and beacon clips are still running.
            vision.VisionDeactivated();
            Frames.Run(1);

            Assert.Equal(new[] { "beacon at " + hotspot.position, "vision_enter at " + Vector3.zero, "vision_loop at " + Vector3.zero, "vision_timeout at " + Vector3.zero }, inVision);
            Assert.Equal(new[] { "vision_loop 0.50", "vision_timeout 0.50" }, volumes);
            // Positions are cut off at the first space so only clip names are compared.
            Assert.Equal(new[] { "beacon", "vision_enter", "vision_exit" }, AudioGame.Playing().Select(p => p.Substring(0, p.IndexOf(' '))));
        }

        [Fact]
        public void VisionWithoutItsSoundsGoesOnSilently()
        {
            var game = new AudioGame();
            game.Start();
            var vision = game.Sound.VisionModule;

            vision.VisionActivated();
            vision.UpdateSlowdown(0.65f);
            vision.UpdateTimeout(0.625f);
            vision.VisionDeactivated();

            // Every call above must run without clips and leave nothing playing.
            Assert.Empty(AudioGame.Playing());
        }
    }
}
