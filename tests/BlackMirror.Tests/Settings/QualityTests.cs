/*
 * Checks that the quality settings reach the engine's QualitySettings, a terrain, and the
 * post-processing of two cameras once the game starts. The first camera exists when Apply runs,
 * and the second is added after Apply but before StartGame, so it can only be set through the
 * context change. Both cameras are given one shared profile. The last assertion shows that the
 * shared asset keeps grain on while each behaviour's profile has it off. The logic must be loaded
 * before StartGame can find the snapshot asset.
 */
using System;
using System.IO;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace BlackMirror.Tests.Settings
{
    public class QualityTests : IDisposable
    {
        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void QualitySettingsApplyToShadowsTerrainAndCameraEffectsOnChangeAndOnAContextChange()
        {
            Session.Start(GameStart.DataFolder, _userFolder);
            Session.WaitForServices();
            Session.LoadLogic();
            var profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            profile.grain.enabled = true;
            profile.ambientOcclusion.enabled = true;
            profile.screenSpaceReflection.enabled = true;
            var camera = AddCamera("LocationCamera", profile);
            var terrain = new GameObject("Terrain").AddComponent<Terrain>();
            var config = ServiceLocator.GetService<IConfig>();

            // Low shadow quality is expected to give Medium shadow resolution and a shadow
            // distance of 50.
            config.GetSetting("shadow_quality").Value = "low";
            config.GetSetting("terrain_quality").Value = "medium";
            config.GetSetting("ppp_grain").Value = "False";
            config.Apply();
            var closeupCamera = AddCamera("CloseupCamera", profile);
            Session.StartGame("snap_new");

            Assert.Equal(ShadowResolution.Medium, QualitySettings.shadowResolution);
            Assert.Equal(50f, QualitySettings.shadowDistance);
            // Medium terrain quality traces to a factor of 0.66: density 0.66, detail distance 80
            // × 0.66 = 52.8, and pixel error 5 × (2 − 0.66) = 6.7.
            Assert.Equal(new[] { 0.66f, 80f * 0.66f, 5f * (2 - 0.66f) }, new[] { terrain.detailObjectDensity, terrain.detailObjectDistance, terrain.heightmapPixelError });
            foreach (var post in new[] { camera, closeupCamera })
            {
                // Grain is off because ppp_grain is "False" and ambient occlusion stays on.
                // Screen-space reflection is expected off as well, though no setting in this test
                // names it.
                Assert.Equal(new[] { false, true, false }, new[] { post.profile.grain.enabled, post.profile.ambientOcclusion.enabled, post.profile.screenSpaceReflection.enabled });
            }
            Assert.True(profile.grain.enabled);
        }

        /// <summary>
        /// The object stays inactive while its components are added, so the behaviour is only
        /// enabled after its profile has been set.
        /// </summary>
        private static TweakablePostProcessingBehaviour AddCamera(string name, PostProcessingProfile profile)
        {
            var camera = new GameObject(name);
            camera.SetActive(false);
            camera.AddComponent<Camera>();
            camera.AddComponent<TweakablePostProcessingBehaviour>().profile = profile;
            camera.SetActive(true);
            return camera.GetComponent<TweakablePostProcessingBehaviour>();
        }
    }
}
