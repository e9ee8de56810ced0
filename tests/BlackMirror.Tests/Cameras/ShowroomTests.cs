/*
 * Exercises the showroom behaviour. Models are added, PageDown and Delete change and remove the
 * selection, and the first light rig follows the selected model. The camera is focused, then flown
 * with right mouse and W, and F1 writes screenshots. HOME points at a fresh temporary folder for
 * each test, so the screenshot files can be counted and then deleted.
 */
using System;
using System.IO;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class ShowroomTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the real HOME before
        /// it is replaced.
        /// </summary>
        private readonly string _home = System.Environment.GetEnvironmentVariable("HOME");
        private readonly string _testHome = Path.Combine(Path.GetTempPath(), "bm-home-" + Guid.NewGuid().ToString("N"));

        public ShowroomTests()
        {
            // the screenshots go to the user's documents
            Directory.CreateDirectory(Path.Combine(_testHome, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", _testHome);
        }

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("HOME", _home);
            // HOME is restored first, then the folder is deleted recursively along with the
            // screenshots in it.
            Directory.Delete(_testHome, true);
            PlayerLoop.Reset();
        }

        // The showroom scene (engine content, not shipped) with its camera and two light rigs.
        private static ShowroomBehaviour Showroom()
        {
            var go = new GameObject("Showroom");
            // The object stays inactive until the camera, its post processing and both rigs are
            // assigned, so the behaviour starts with them set.
            go.SetActive(false);
            var showroom = go.AddComponent<ShowroomBehaviour>();
            showroom.TargetCamera = new GameObject("ShowroomCamera").AddComponent<UnityEngine.Camera>();
            showroom.TargetCamera.gameObject.AddComponent<PostProcessingBehaviour>();
            showroom.LightingSet = new[]
            {
                new ShowroomBehaviour.LightingSetEntry { Name = "Studio", LightRig = new GameObject("StudioRig") },
                new ShowroomBehaviour.LightingSetEntry { Name = "Candle", LightRig = new GameObject("CandleRig") }
            };
            go.SetActive(true);
            return showroom;
        }

        [Fact]
        public void TheShowroomCyclesAndRemovesModelsLightsTheSelectedOneFliesItsCameraAndTakesScreenshots()
        {
            GameStart.Start();
            var showroom = Showroom();
            var model = new GameObject("chr_david");
            showroom.AddObject(model);
            // A selected object still exists after one Delete, so the two additions count as
            // separate entries.
            showroom.AddObject(model);

            Frames.Press(KeyCode.PageDown);
            var selectedAfterPageDown = showroom.SelectedObject.transform.position;
            var rigAfterPageDown = showroom.LightingSet[0].LightRig.transform.position;
            Frames.Press(KeyCode.Delete);
            // After Delete the camera stands at (7, 2, 5), and the later flight is measured from
            // there.
            var cameraFocused = showroom.TargetCamera.transform.position;
            UnityEngine.Input.SetKey(KeyCode.Mouse1, true);
            UnityEngine.Input.SetKey(KeyCode.W, true);
            Frames.Run(30);
            UnityEngine.Input.SetKey(KeyCode.W, false);
            UnityEngine.Input.SetKey(KeyCode.Mouse1, false);
            Frames.Press(KeyCode.F1);

            Assert.Equal(Vector3.zero, selectedAfterPageDown);
            Assert.Equal(Vector3.zero, rigAfterPageDown);
            Assert.Equal(new Vector3(2f, 0f, 0f), showroom.SelectedObject.transform.position);
            Assert.Equal(new Vector3(2f, 0f, 0f), showroom.LightingSet[0].LightRig.transform.position);
            Assert.Equal(new Vector3(7f, 2f, 5f), cameraFocused);
            // Thirty frames of W with right mouse held move the camera 1 unit along z, checked to
            // three decimal places.
            Assert.Equal(1f, showroom.TargetCamera.transform.position.z - cameraFocused.z, 3);
            var screenshots = Directory.GetFiles(Path.Combine(_testHome, "Documents", "BlackMirror", "BlackMirrorScreenshots"));
            // One F1 press is expected to leave two files in BlackMirrorScreenshots under
            // Documents/BlackMirror.
            Assert.Equal(2, screenshots.Length);
        }
    }
}
