/*
 * Checks camera shots and how they combine. AdvancedCameraShotModule blends the shots of a
 * triangle by the focus's barycentric weights, and CameraComposerModule takes the blended composer
 * settings. CameraShotManager builds a director from shots taken with its camera.
 * CloseupCameraShotModule moves its focus with input. CameraFovApplier turns a transform's local x
 * into a field of view. Shot makes a camera with a 10° pitch, the given yaw and field of view, and
 * composer settings holding only HardEdgeLeft.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class CameraShotTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        private static CameraShot Shot(string name, Vector3 position, float yaw, float fieldOfView, float hardEdgeLeft)
        {
            var camera = new GameObject(name).AddComponent<UnityEngine.Camera>();
            camera.transform.position = position;
            camera.transform.rotation = Quaternion.Euler(10f, yaw, 0f);
            camera.fieldOfView = fieldOfView;
            var shot = new CameraShot(name, camera);
            shot.ComposerSettings = new CameraComposerSettings { HardEdgeLeft = hardEdgeLeft };
            return shot;
        }

        [Fact]
        public void TheCameraBlendsTheShotsOfTheTriangleAroundTheFocus()
        {
            GameStart.Start();
            var modules = new GameObject("modules");
            var shots = modules.AddComponent<AdvancedCameraShotModule>();
            // Inertia is off so the blended result shows after a single frame.
            shots.Inertia.UseInertia = false;
            shots.CameraShots.Add(Shot("door", new Vector3(0f, 2f, -6f), 0f, 40f, 0.1f));
            shots.CameraShots.Add(Shot("window", new Vector3(4f, 2f, -6f), 10f, 60f, 0.2f));
            shots.CameraShots.Add(Shot("desk", new Vector3(0f, 2f, -2f), 20f, 80f, 0.3f));
            // Each node ties a position to a shot index, so the triangle's corners map to door,
            // window and desk.
            shots.AddNode(new Vector3(0f, 0f, 0f), 0);
            shots.AddNode(new Vector3(4f, 0f, 0f), 1);
            shots.AddNode(new Vector3(0f, 0f, 4f), 2);
            shots.CameraShotGraph.Triangles.Add(new CameraShotGraph.Triangle { NodeIndex1 = 0, NodeIndex2 = 1, NodeIndex3 = 2 });
            var composer = modules.AddComponent<CameraComposerModule>();
            composer.CameraShotModule = shots;
            var director = CameraScene.Director("cam_study", PickingType.Character, shots, composer);
            director.FocusOverride = new GameObject("focus").transform;
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector("cam_study");

            // Focus (1,0,1) in the triangle (0,0,0), (4,0,0), (0,0,4) gives weights 0.5, 0.25 and
            // 0.25.
            director.FocusOverride.position = new Vector3(1f, 0f, 1f);
            Frames.Run(1);

            var camera = director.Camera;
            // Position 0.5·(0,2,-6) + 0.25·(4,2,-6) + 0.25·(0,2,-2) = (1,2,-5). Field of view
            // 20+15+20 = 55, yaw 0+2.5+5 = 7.5, and HardEdgeLeft 0.05+0.05+0.075 = 0.175.
            Assert.Equal(new Vector3(1f, 2f, -5f), camera.transform.position);
            Assert.Equal(55f, camera.fieldOfView, 3);
            Assert.Equal(7.5f, camera.transform.eulerAngles.y, 1);
            Assert.Equal(0.175f, composer.Settings.HardEdgeLeft, 4);
        }

        [Fact]
        public void TheShotManagerBuildsADirectorFromTheShotsTakenWithTheComposerCamera()
        {
            // the manager is an editor tool: no game services run there
            ServiceLocator.Instance = null;
            // The scene camera starts at the origin, so "door" is taken there and "desk" after the
            // move.
            var manager = new GameObject("CameraShotManager").AddComponent<CameraShotManager>();
            manager.Camera = new GameObject("SceneCamera").AddComponent<UnityEngine.Camera>();
            var composer = new GameObject("Composer").AddComponent<CameraComposerModule>();
            composer.transform.SetParent(manager.Camera.transform, false);
            // The composer is a child of the camera; the 0.2 set here is expected to be stored in
            // each shot taken.
            composer.Settings.HardEdgeLeft = 0.2f;
            manager.AddCameraShot("door", manager.Camera);
            manager.Camera.transform.position = new Vector3(4f, 2f, -6f);
            manager.AddCameraShot("desk", manager.Camera);
            // Every shot is selected, so both end up in the new director.
            manager.CameraShots.ForEach(manager.AddShotToSelection);
            manager.AddAdvancedCameraShotModule = true;

            var director = manager.CreateCameraDirector().GetComponent<CameraDirector>();

            var shots = director.CameraModules.OfType<AdvancedCameraShotModule>().Single();
            Assert.Equal(new[] { "door", "desk" }, shots.CameraShots.Select(s => s.Name));
            Assert.Equal(new Vector3(4f, 2f, -6f), shots.CameraShots[1].Position);
            Assert.Equal(0.2f, shots.CameraShots[1].ComposerSettings.HardEdgeLeft);
            Assert.Same(shots, director.CameraModules.OfType<CameraComposerModule>().Single().CameraShotModule);
            // The director's override camera is expected to be created disabled.
            Assert.False(director.CameraOverride.enabled);
        }

        [Fact]
        public void TheCloseupCameraMovesItsFocusAcrossTheShotsWithTheCloseupInput()
        {
            GameStart.Start();
            IngameGui.IngameInput();
            var modules = new GameObject("modules");
            var shots = modules.AddComponent<CloseupCameraShotModule>();
            shots.Inertia.UseInertia = false;
            // StartX and StartY of 0.25 on nodes (0,0,0), (1,0,0), (0,1,0) give weights 0.5, 0.25,
            // 0.25. The start is then 0.25·(4,0,-5) + 0.25·(0,4,-5) + 0.5·(0,0,-5) = (1,1,-5).
            shots.StartX = 0.25f;
            shots.StartY = 0.25f;
            shots.CameraShots.Add(Shot("left", new Vector3(0f, 0f, -5f), 0f, 40f, 0f));
            shots.CameraShots.Add(Shot("right", new Vector3(4f, 0f, -5f), 0f, 40f, 0f));
            shots.CameraShots.Add(Shot("top", new Vector3(0f, 4f, -5f), 0f, 40f, 0f));
            shots.AddNode(new Vector3(0f, 0f, 0f), 0);
            shots.AddNode(new Vector3(1f, 0f, 0f), 1);
            shots.AddNode(new Vector3(0f, 1f, 0f), 2);
            shots.CameraShotGraph.Triangles.Add(new CameraShotGraph.Triangle { NodeIndex1 = 0, NodeIndex2 = 1, NodeIndex3 = 2 });
            var director = CameraScene.Director("cam_desk", PickingType.Camera, shots);
            director.FocusOverride = new GameObject("focus").transform;
            Frames.Run(1);
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector("cam_desk");
            var start = director.Camera.transform.position;

            // Holding D for 15 frames is expected to move the focus to x 0.5 with y still 0.25.
            // That gives weights 0.25, 0.5, 0.25 and the position (2,1,-5).
            UnityEngine.Input.SetKey(KeyCode.D, true);
            Frames.Run(15);

            Assert.Equal(new Vector3(1f, 1f, -5f), start);
            Assert.True((new Vector3(2f, 1f, -5f) - director.Camera.transform.position).magnitude < 0.001f);
        }

        [Fact]
        public void TheAnimatedFovSourceSetsTheFieldOfViewOfItsCamera()
        {
            var camera = new GameObject("CutsceneCamera").AddComponent<UnityEngine.Camera>();
            var applier = camera.gameObject.AddComponent<CameraFovApplier>();
            applier.FovSource = new GameObject("FovSource").transform;
            applier.FovSource.SetParent(camera.transform, false);
            // The source's local x is the value read; -0.35 is expected to give a field of view of
            // 35 after one frame.
            applier.FovSource.localPosition = new Vector3(-0.35f, 0f, 0f);

            Frames.Run(1);

            Assert.Equal(35f, camera.fieldOfView, 3);
        }
    }
}
