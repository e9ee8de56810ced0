/*
 * Checks that conditional behaviours change a camera's clear flags, culling mask and
 * post-processing profile, a renderer's material and an object's enabled state when their
 * listener's event fires, and that the listener stops once its behaviours are destroyed. The hall
 * location is applied first so that a context listener has a context to match. The cutscene camera
 * gets a CameraDirector whose id the director listener names. The behaviours start a frame before
 * their listeners are assigned through Event.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours.EventListeners;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class ConditionalBehaviourTests : IDisposable
    {
        private const string Logic = @"<package name=""core"">
  <asset id=""loc_hall""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
</package>";

        private readonly SceneData _data = new SceneData();

        public void Dispose()
        {
            _data.Dispose();
        }

        [Fact]
        public void BehavioursSwitchTheirTargetsWhenTheCutsceneCameraIsActivatedAndInTheirContext()
        {
            _data.Write("logic/core.xml", Logic);
            _data.Start();
            _data.LoadLogic();
            SceneData.AddScreenFader();
            var game = (DefaultGameControl)ServiceLocator.GetService<IGameControl>();
            // the change applies the context, then stops at the scene "empty", which isn't shipped
            game.SetCurrentContext(ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>("loc_hall"));
            // The test waits for the location layer to be set rather than on the change itself.
            Frames.Until(() => game.GetContext("location") != null);
            var cutscene = new GameObject("CutsceneCamera");
            // Kept inactive while its components are added, so the CameraDirector already holds
            // its id when the object becomes active and its start-up code runs.
            cutscene.SetActive(false);
            var camera = cutscene.AddComponent<Camera>();
            var postprocessing = cutscene.AddComponent<PostProcessingBehaviour>();
            cutscene.AddComponent<CameraDirector>().LocationIds.Add("CUTSCENE_CAMERA");
            cutscene.SetActive(true);
            var designer = new GameObject("designer");
            var clearFlags = designer.AddComponent<ChangeClearFlagsBehaviour>();
            clearFlags.ClearFlags = CameraClearFlags.SolidColor;
            var cullingMask = designer.AddComponent<ChangeCameraCullingMaskBehaviour>();
            // Only layer 9: the mask 1 << 9 is 512.
            cullingMask.CullingMask = 1 << 9;
            var night = ScriptableObject.CreateInstance<PostProcessingProfile>();
            designer.AddComponent<ChangePostprocessingBehaviour>().Profile = night;
            var wall = new GameObject("wall").AddComponent<ChangeMaterialBehaviour>();
            var painted = new Material(Shader.Find("Standard"));
            var plaster = wall.GetComponent<Renderer>();
            // The wall's renderer starts with one plain material, so replacement index 0 exists.
            plaster.sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            wall.Materials = new List<ChangeMaterialBehaviour.MaterialReplacements> { new ChangeMaterialBehaviour.MaterialReplacements { Index = 0, Material = painted } };
            var lamp = new GameObject("lamp").AddComponent<Renderer>();
            var enable = designer.AddComponent<EnableBehaviour>();
            enable.Target = lamp.gameObject;
            // the behaviours have started; their listeners are set as at run time, through Event
            Frames.Run(1);
            // One director listener serves four behaviours; inHall names the location applied
            // above.
            var cutsceneActivated = ScriptableObject.CreateInstance<CameraDirectorToggledEventListener>();
            cutsceneActivated.DirectorId = "CUTSCENE_CAMERA";
            var inHall = ScriptableObject.CreateInstance<ContextChangedListener>();
            inHall.ContextIds = new[] { "loc_hall" };

            clearFlags.Event = cutsceneActivated;
            cullingMask.Event = cutsceneActivated;
            designer.GetComponent<ChangePostprocessingBehaviour>().Event = cutsceneActivated;
            enable.Event = cutsceneActivated;
            wall.Event = inHall;
            // Switching to the director fires the event. Running is read now, before the
            // listener's behaviours go away.
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector("CUTSCENE_CAMERA");
            var listening = cutsceneActivated.Running;
            // The designer object holds all four behaviours that use cutsceneActivated. The test
            // expects the listener to stop running, while the camera and lamp changes already made
            // stay.
            UnityEngine.Object.Destroy(designer);
            Frames.Run(1);

            Assert.Equal(CameraClearFlags.SolidColor, camera.clearFlags);
            Assert.Equal(1 << 9, camera.cullingMask);
            Assert.Same(night, postprocessing.profile);
            Assert.Same(painted, plaster.sharedMaterials[0]);
            Assert.False(lamp.enabled);
            Assert.True(listening);
            Assert.False(cutsceneActivated.Running);
        }
    }
}
