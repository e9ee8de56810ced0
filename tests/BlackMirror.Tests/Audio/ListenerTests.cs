/*
 * Checks where the audio listener ends up once a camera director is active. The test builds the
 * game, a player and a director whose camera is set by hand, then switches to that director and
 * runs one frame. It expects a "MainAudioListener" object above the player, pulled toward the
 * camera and facing away from it. xUnit makes a new instance for each test and disposes it
 * afterwards, so PlayerLoop.Reset runs after every test.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class ListenerTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheListenerHearsAboveThePlayerMovedTowardsTheCameraAndFacingAwayFromIt()
        {
            var game = new AudioGame();
            game.Start();
            game.AddPlayer("player", new Vector3(0, 0, 5));
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 2, 0);
            var director = new GameObject("Director");
            // The object stays inactive while its fields are filled, matching CameraScene, because
            // the director registers itself when it wakes.
            director.SetActive(false);
            var cameraDirector = director.AddComponent<CameraDirector>();
            cameraDirector.LocationIds = new List<string> { "hall" };
            cameraDirector.CameraOverride = camera;
            director.SetActive(true);

            // The switch goes by location id, so "hall" must match the id put in LocationIds
            // above.
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector("hall");
            Frames.Run(1);

            var listener = GameObject.Find("MainAudioListener");
            Assert.NotNull(listener.GetComponent<AudioListener>());
            Assert.Equal(0f, listener.transform.position.x, 3);
            Assert.Equal(1.9f, listener.transform.position.y, 3);
            // The camera at (0,2,0) is √29 from the player at (0,0,5), and the z part of the unit
            // vector toward the camera is -5/√29. A shift of 1.2 along it gives z = 5 - 1.2·5/√29
            // ≈ 3.886.
            Assert.Equal(5f - 1.2f * 5f / Mathf.Sqrt(29f), listener.transform.position.z, 3);
            // Forward equals the unit vector from the camera to the listener, so the listener
            // faces away from the camera.
            Assert.Equal((listener.transform.position - camera.transform.position).normalized, listener.transform.forward);
        }
    }
}
