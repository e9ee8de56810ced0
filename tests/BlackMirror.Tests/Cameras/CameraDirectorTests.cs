/*
 * Checks the camera manager's switching between directors. A player with an AutomaticCameraChanger
 * walks from one CameraRegion trigger into another. The manager must switch to that region's
 * director, enable its camera and disable the old one, publish a change message and take over the
 * new picking type. The second test shows that a director whose first location id is taken still
 * registers its other ids.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class CameraDirectorTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void ThePlayerWalkingIntoACameraRegionSwitchesToItsDirector()
        {
            GameStart.Start();
            var cameras = ServiceLocator.GetService<ICameraManager>();
            var changes = new List<CurrentCameraDirectorChangingMessage>();
            // Every change message is collected; only the last one is checked, since the walk may
            // publish more than one.
            ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentCameraDirectorChangingMessage>(changes.Add);
            var hall = CameraScene.Director("cam_hall", PickingType.Character);
            var closeup = CameraScene.Director("cam_desk", PickingType.Camera);
            CameraScene.Region("cam_hall", new Vector3(0f, 0f, 0f));
            CameraScene.Region("cam_desk", new Vector3(10f, 0f, 0f));
            var player = new GameObject("player");
            // The player needs a collider to enter the region triggers.
            player.AddComponent<BoxCollider>();
            player.AddComponent<AutomaticCameraChanger>().Active = true;

            // At the origin the player is inside the hall region, which spans ±2 around (0,0,0).
            Frames.Run(3);
            // (10,0,0) is the center of the desk region's 4-unit box and outside the hall region.
            player.transform.position = new Vector3(10f, 0f, 0f);
            Frames.Run(3);

            Assert.Same(closeup, cameras.CurrentDirector);
            Assert.True(closeup.Camera.enabled);
            Assert.False(hall.Camera.enabled);
            Assert.Same(hall, changes[changes.Count - 1].OldDirector);
            Assert.Same(closeup, changes[changes.Count - 1].NewDirector);
            Assert.Equal(PickingType.Camera, ServiceLocator.GetService<IPickingControl>().GetPickingType());
        }

        [Fact]
        public void ADirectorWhoseFirstLocationIsTakenStillRegistersItsOtherLocations()
        {
            GameStart.Start();
            var cameras = ServiceLocator.GetService<ICameraManager>();
            CameraScene.Director("cam_hall", PickingType.Character);

            // "cam_hall" is already held by the first director, yet "cam_stairs" must still be
            // registered for this one.
            var shared = CameraScene.Director(new[] { "cam_hall", "cam_stairs" }, PickingType.Character);
            cameras.SwitchToDirector("cam_stairs");

            Assert.Same(shared, cameras.CurrentDirector);
        }
    }
}
