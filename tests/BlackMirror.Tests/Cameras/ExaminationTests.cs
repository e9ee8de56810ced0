/*
 * Checks where the examination rotators place the camera transform around an item transform at the
 * origin. It covers an ellipsoid rotator after a move, an ellipsoid rotator after SetPosition, and
 * a capsule rotator after a reset. Each test builds fresh objects through the generic helper.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination.Rotators;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class ExaminationTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        private static T Rotator<T>() where T : AbstractRotator
        {
            var rotator = new GameObject("Rotator").AddComponent<T>();
            rotator.RotationCenter = new GameObject("Item").transform;
            rotator.RotationObject = new GameObject("ExaminationCamera").transform;
            return rotator;
        }

        private static void AssertClose(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + " but was " + actual);
        }

        [Fact]
        public void TheEllipsoidRotatorMovesTheCameraOnTheZoomedEllipsoidFacingTheItem()
        {
            var rotator = Rotator<EllipsoidRotator>();
            rotator.EllipsoidScale = new Vector3(2f, 1f, 1f);
            rotator.Zoom = 0.5f;
            rotator.ResetPosition();

            // A 90 degree move puts the camera at x 4, which is the x scale 2 divided by the zoom
            // 0.5, looking back along −x at the item.
            rotator.Move(1f, 0f, 90f);

            AssertClose(new Vector3(4f, 0f, 0f), rotator.RotationObject.position);
            AssertClose(Vector3.left, rotator.RotationObject.forward);
        }

        [Fact]
        public void SettingThePositionAppliesItsZoom()
        {
            var rotator = Rotator<EllipsoidRotator>();

            rotator.SetPosition(0f, 0f, 0.25f);

            // The zoom 0.25 puts the camera 4 units in front of the item, on −z.
            AssertClose(new Vector3(0f, 0f, -4f), rotator.RotationObject.position);
        }

        [Fact]
        public void TheCapsuleRotatorOrbitsAtTheCapsuleRadius()
        {
            var rotator = Rotator<CapsuleRotator>();
            rotator.CapsuleHeight = 4f;
            rotator.CapsuleRadius = 2f;
            rotator.Zoom = 1f;

            rotator.ResetPosition();

            // Radius 2 at zoom 1 puts the camera 2 units out on −z, and the height 4 leaves it
            // level with the item.
            AssertClose(new Vector3(0f, 0f, -2f), rotator.RotationObject.position);
        }
    }
}
