/*
 * Drives the developer cameras with simulated keys and frames. The fly cam moves along its forward
 * axis and returns to its start on R. A button toggle hands control from the fly cam to the
 * examine cam, which zooms towards the collider in sight.
 */
using System;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class DevCameraTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        private static void AssertClose(Vector3 expected, Vector3 actual)
        {
            // The 0.01 tolerance allows for float error that builds up as movement adds up over
            // many frames.
            Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + " but was " + actual);
        }

        [Fact]
        public void TheFlyCamFliesForwardOnWAndRReturnsItToWhereItStarted()
        {
            var camera = new GameObject("DevCamera");
            camera.transform.position = new Vector3(2f, 1f, -3f);
            camera.AddComponent<FlyCam>();

            UnityEngine.Input.SetKey(KeyCode.W, true);
            Frames.Run(30);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            var flown = camera.transform.position;
            Frames.Press(KeyCode.R);

            // Thirty frames of W take the unrotated camera from z -3 to z 22, 25 units along its
            // forward +z, while x and y stay at 2 and 1.
            AssertClose(new Vector3(2f, 1f, 22f), flown);
            AssertClose(new Vector3(2f, 1f, -3f), camera.transform.position);
        }

        [Fact]
        public void QSwitchesFromTheFlyCamToTheExamineCamWhichZoomsTowardsTheItemInSight()
        {
            var item = new GameObject("Item");
            item.transform.position = new Vector3(0f, 0f, 20f);
            item.AddComponent<BoxCollider>();
            var camera = new GameObject("DevCamera");
            // The object stays inactive until both cameras and the toggle's list are set up,
            // because Unity runs Awake and OnEnable only once it is activated.
            camera.SetActive(false);
            camera.tag = "MainCamera";
            camera.AddComponent<UnityEngine.Camera>();
            var fly = camera.AddComponent<FlyCam>();
            var examine = camera.AddComponent<ExamineCam>();
            camera.AddComponent<ToggleComponentWithButton>().ComponentList.AddRange(new MonoBehaviour[] { fly, examine });
            camera.SetActive(true);
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Frames.Run(12);
            UnityEngine.Input.SetKey(KeyCode.W, false);

            Frames.Press(KeyCode.Q);
            UnityEngine.Input.SetAxis("Zoom", 1f);
            Frames.Run(60);

            Assert.False(fly.enabled);
            Assert.True(examine.enabled);
            // The unit box collider's near face is at z 19.5, so the examine cam is expected to
            // end between 16 and 16.5, short of the item and still facing +z.
            Assert.InRange(camera.transform.position.z, 16f, 16.5f);
            AssertClose(Vector3.forward, camera.transform.forward);
        }
    }
}
