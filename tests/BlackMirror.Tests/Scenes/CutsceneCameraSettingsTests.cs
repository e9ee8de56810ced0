/*
 * Checks that the cutscene camera, once enabled, takes the lighting camera's clear flags,
 * background colour, post-processing profile and volumetric and dream effect settings, and that it
 * drops the post-processing component it gained when disabled. Both cameras carry the MainCamera
 * tag. The cutscene camera starts disabled, and a frame runs before it is enabled.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class CutsceneCameraSettingsTests : IDisposable
    {
        private readonly SceneData _data = new SceneData();

        public void Dispose()
        {
            _data.Dispose();
        }

        [Fact]
        public void EnabledCutsceneCameraTakesTheLightingCamerasSettingsAndDropsThemWhenDisabled()
        {
            _data.Start();
            var lighting = new GameObject("LightingCamera");
            lighting.tag = "MainCamera";
            var source = lighting.AddComponent<Camera>();
            source.clearFlags = CameraClearFlags.SolidColor;
            source.backgroundColor = Color.red;
            var profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            lighting.AddComponent<PostProcessingBehaviour>().profile = profile;
            // The cutscene camera has its own HxVolumetricCamera, so only the sample count 2 must
            // carry over; DreamEffect and PostProcessingBehaviour exist only here and are expected
            // to be added to it.
            lighting.AddComponent<HxVolumetricCamera>().SampleCount = 2;
            lighting.AddComponent<DreamEffect>().distortionFactor = 0.3f;
            var cutscene = new GameObject("CutsceneCamera");
            cutscene.tag = "MainCamera";
            var camera = cutscene.AddComponent<Camera>();
            camera.enabled = false;
            cutscene.AddComponent<HxVolumetricCamera>();
            cutscene.AddComponent<CutsceneCameraSettings>();
            Frames.Run(1);

            camera.enabled = true;
            Frames.Run(1);
            // Taken while enabled, because disabling is expected to destroy it; copied == null
            // then holds through Unity's equality for destroyed objects.
            var copied = cutscene.GetComponent<PostProcessingBehaviour>();
            camera.enabled = false;
            Frames.Run(1);

            Assert.Equal(CameraClearFlags.SolidColor, camera.clearFlags);
            Assert.Equal(Color.red, camera.backgroundColor);
            Assert.Same(profile, copied.profile);
            Assert.Equal(2, cutscene.GetComponent<HxVolumetricCamera>().SampleCount);
            Assert.Equal(0.3f, cutscene.GetComponent<DreamEffect>().distortionFactor);
            Assert.True(copied == null);
        }
    }
}
