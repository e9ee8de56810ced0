/*
 * Maps the player's quality options onto Unity's shadows, terrain and post-processing at runtime.
 * The constructor registers the option set for the current platform with the config and subscribes
 * to config and context-change messages. Each config change reapplies shadows, post-processing and
 * terrain, and each context change reapplies post-processing and terrain to the objects of the new
 * scene. Scene objects are scaled or toggled relative to their values when first seen, which are
 * cached per instance ID so repeated passes do not compound. Console platforms use fixed values
 * for the options they do not register.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    [InstantiateOnLoad]
    public class QualityManager : IQualityManager
    {
        IConfig _config;
        public const string CONFIG_KEY_GAMMA = "gamma";
        const string CONFIG_KEY_SHADOW_QUALITY = "shadow_quality";
        const string CONFIG_KEY_TERRAIN_QUALITY = "terrain_quality";
        const string CONFIG_KEY_PPP_GRAIN = "ppp_grain";
        const string CONFIG_KEY_PPP_REFLECTIONS = "ppp_reflections";
        const string CONFIG_KEY_PPP_AO = "ppp_ao";

        enum PostProcessingModelType
        {
            ScreenSpaceReflection,
            Grain,
            AmbientOcclusion
        }

        enum TerrainSetting
        {
            PixelError,
            DetailDensity,
            DetailDistance
        }
        /// <summary>
        /// Original enabled flag of each model, keyed by post-processing profile instance ID and
        /// captured before this class changes anything; SetSettings only re-enables models that
        /// were on here.
        /// </summary>
        Dictionary<int, Dictionary<PostProcessingModelType, bool>> _ppp = new Dictionary<int, Dictionary<PostProcessingModelType, bool>>();
        /// <summary>
        /// Terrain values as authored, keyed by terrain instance ID, so UpdateTerrain always scales
        /// from these and never from an already scaled value.
        /// </summary>
        Dictionary<int, Dictionary<TerrainSetting, float>> _terrainDefaults = new Dictionary<int, Dictionary<TerrainSetting, float>>();

        BoolConfigSetting _settingReflections;
        BoolConfigSetting _settingAmbientOcclusion;
        BoolConfigSetting _settingGrain;

        HxVolumetricCamera _cutsceneHxCamera;

        public QualityManager(IConfig config, IMessageBus bus)
        {
            _config = config;
            bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);
            bus.Subscribe<CurrentContextChangedMessage>(OnContextChanged);
           
            // Consoles register only gamma and grain; the update methods below use fixed values on
            // consoles, so they never look up the unregistered keys.
            if (UnityEngine.Application.isConsolePlatform)
            {
                BuildConsoleSettings(_config);
            } else
            {
                BuildSettings(_config);
            }
        }



        /// <summary>
        /// On Xbox One this applies the same reduction as CrunchVolumetricsCamera to the cutscene's
        /// volumetric camera, found anywhere under the given instance; other platforms only store
        /// the reference.
        /// </summary>
        public void SetCutsceneCamera(GameObject instance)
        {
            _cutsceneHxCamera = instance.GetComponentInChildren<HxVolumetricCamera>();
            if (UnityEngine.Application.platform == RuntimePlatform.XboxOne)
            {
                _cutsceneHxCamera.resolution = HxVolumetricCamera.Resolution.Low;
                _cutsceneHxCamera.SampleCount /= 2;
                _cutsceneHxCamera.DirectionalSampleCount /= 2;
            }
        }

        void BuildSettings(IConfig config)
        {
            config.RegisterSetting(new FloatConfigSetting(CONFIG_KEY_GAMMA, 0.5f), SettingsCategory.Quality, 1);
            config.RegisterSetting(new BaseConfigSetting(CONFIG_KEY_SHADOW_QUALITY, "high", () => new List<string> { "low", "medium", "high" }), SettingsCategory.Quality, 2);
            config.RegisterSetting(new BaseConfigSetting(CONFIG_KEY_TERRAIN_QUALITY, "high", () => new List<string> { "low", "medium", "high" }), SettingsCategory.Quality, 3);
            // Reflections are offered only off macOS and Linux; IsModelEnabled does not read this
            // key on those platforms.
            if (GameRoot.Platform != RuntimePlatform.OSXPlayer && GameRoot.Platform != RuntimePlatform.LinuxPlayer)
            {
                config.RegisterSetting(new BoolConfigSetting(CONFIG_KEY_PPP_REFLECTIONS, true), SettingsCategory.Quality, 10);
            }
            config.RegisterSetting(new BoolConfigSetting(CONFIG_KEY_PPP_AO, true), SettingsCategory.Quality, 11);
            config.RegisterSetting(new BoolConfigSetting(CONFIG_KEY_PPP_GRAIN, true), SettingsCategory.Quality, 12);
        }
        void BuildConsoleSettings(IConfig config)
        {
            config.RegisterSetting(new FloatConfigSetting(CONFIG_KEY_GAMMA, 0.5f), SettingsCategory.Quality, 1);
            config.RegisterSetting(new BoolConfigSetting(CONFIG_KEY_PPP_GRAIN, true), SettingsCategory.Quality, 12);
        }

        /// <summary>
        /// Any setting change reapplies all three groups, whatever key changed; this is harmless
        /// because each update works from cached defaults or fixed tables and gives the same result
        /// when repeated.
        /// </summary>
        void OnConfigChanged(ConfigChangedMessage msg)
        {
            UpdateShadowQuality();
            UpdateCameras();
            UpdateTerrain();
        }

        /// <summary>
        /// A new context brings new scene objects, so cameras and terrain are reapplied; shadow
        /// settings live in the global QualitySettings and stay as they are.
        /// </summary>
        void OnContextChanged(CurrentContextChangedMessage msg)
        {
            // The console-specific volumetric changes run before the camera and terrain updates
            // and touch every volumetric camera present in the scene at this moment.
            if (UnityEngine.Application.platform == RuntimePlatform.XboxOne)
            {
                CrunchVolumetricsCamera();
            }
            if (UnityEngine.Application.platform == RuntimePlatform.PS4)
            {
                DisableVolumetricsTransparency();
            }

            UpdateCameras();
            UpdateTerrain();
        }

        void UpdateShadowQuality()
        {
            string quality;

            if (UnityEngine.Application.isConsolePlatform)
            {
                quality = "low";
            } else
            {
                quality = _config.GetSetting<BaseConfigSetting>(CONFIG_KEY_SHADOW_QUALITY).Value;
            }

            // A value outside the three known strings leaves QualitySettings unchanged; shadow
            // distances are in world units.
            switch (quality)
            {
                case "high":
                    UnityEngine.QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                    UnityEngine.QualitySettings.shadowDistance = 150;
                    break;
                case "medium":
                    UnityEngine.QualitySettings.shadowResolution = ShadowResolution.High;
                    UnityEngine.QualitySettings.shadowDistance = 100;
                    break;
                case "low":
                    UnityEngine.QualitySettings.shadowResolution = ShadowResolution.Medium;
                    UnityEngine.QualitySettings.shadowDistance = 50;
                    break;
            }
        }

        void UpdateTerrain()
        {
            // Starts at 1 so an unrecognised quality string leaves the terrain at its authored
            // values.
            float mult = 1;
            string quality;

            if (UnityEngine.Application.isConsolePlatform)
            {
                if (UnityEngine.Application.platform == RuntimePlatform.XboxOne)
                {
                    quality = "lowest";
                } else
                {
                    quality = "low";
                }
            } else
            {
                quality = _config.GetSetting<BaseConfigSetting>(CONFIG_KEY_TERRAIN_QUALITY).Value;
            }


            // Detail density and distance scale by mult while pixel error scales by 2 - mult, so
            // lower quality both thins details and coarsens the heightmap: for low (0.33), a pixel
            // error of 5 becomes 5 × 1.67 = 8.35 and a detail distance of 80 becomes 26.4.
            switch (quality)
            {
                case "high":
                    mult = 1;
                    break;
                case "medium":
                    mult = 0.66f;
                    break;
                case "low":
                    mult = 0.33f;
                    break;
                case "lowest":
                    mult = 0.15f;
                    break;
            }
            foreach (Terrain terrain in UnityEngine.Object.FindObjectsOfType<Terrain>())
            {
                // Unity's overloaded equality treats destroyed objects as null, so those are
                // skipped.
                if (terrain == null)
                    continue;

                int id = terrain.GetInstanceID();
                // Defaults are captured only the first time a terrain is seen, before any scaled
                // value is written back to it.
                if (!_terrainDefaults.ContainsKey(id))
                {
                    _terrainDefaults[id] = new Dictionary<TerrainSetting, float>();
                    _terrainDefaults[id][TerrainSetting.PixelError] = terrain.heightmapPixelError;
                    _terrainDefaults[id][TerrainSetting.DetailDensity] = terrain.detailObjectDensity;
                    _terrainDefaults[id][TerrainSetting.DetailDistance] = terrain.detailObjectDistance;
                }

                terrain.heightmapPixelError = _terrainDefaults[id][TerrainSetting.PixelError] * (2 - mult);
                terrain.detailObjectDensity = _terrainDefaults[id][TerrainSetting.DetailDensity] * mult;
                terrain.detailObjectDistance = _terrainDefaults[id][TerrainSetting.DetailDistance] * mult;
            }
        }

        void UpdateCameras()
        {
            // Profiles are keyed by their own instance ID, so a profile shared by several cameras
            // records its defaults once and is simply reapplied for each behaviour that uses it.
            foreach (PostProcessingBehaviour ppb in UnityEngine.Object.FindObjectsOfType<PostProcessingBehaviour>())
            {
                if (ppb == null)
                    continue;

                PostProcessingProfile ppp = ppb.profile;
                if (ppp == null)
                    continue;

                int id = ppp.GetInstanceID();
                // Runs once per profile: it records each model's enabled flag before SetSettings
                // can change it, and on Xbox One also lowers AO sampling and switches antialiasing
                // to FXAA a single time.
                if (!_ppp.ContainsKey(id)) {
                    _ppp[id] = new Dictionary<PostProcessingModelType, bool>();

                    foreach (PostProcessingModelType postProcessingModel in Enum.GetValues(typeof(PostProcessingModelType)))
                    {
                        _ppp[id][postProcessingModel] = GetModelByType(ppp, postProcessingModel).enabled;
                    }

                    if (UnityEngine.Application.platform == RuntimePlatform.XboxOne)
                    {
                        // The settings are copied out, edited and assigned back through the
                        // property so the profile actually receives the change.
                        AmbientOcclusionModel.Settings aoSettings = ppp.ambientOcclusion.settings;

                        aoSettings.sampleCount = AmbientOcclusionModel.SampleCount.Lowest;
                        ppp.ambientOcclusion.settings = aoSettings;

                        AntialiasingModel.Settings aaSettings = ppp.antialiasing.settings;
                        aaSettings.method = AntialiasingModel.Method.Fxaa;
                        ppp.antialiasing.settings = aaSettings;
                    }
                }

                // Enum.GetValues covers every enum member, so any new PostProcessingModelType
                // needs a case in both GetModelByType and IsModelEnabled, or these calls throw
                // NotSupportedException.
                foreach (PostProcessingModelType postProcessingModel in Enum.GetValues(typeof(PostProcessingModelType)))
                {
                    SetSettings(ppp, postProcessingModel);
                }
            }
        }



        void CrunchVolumetricsCamera()
        {
            foreach (HxVolumetricCamera camera in UnityEngine.Object.FindObjectsOfType<HxVolumetricCamera>())
            {
                camera.resolution = HxVolumetricCamera.Resolution.Low;
                camera.SampleCount /= 2;
                camera.DirectionalSampleCount /= 2;
            }
        }

        void DisableVolumetricsTransparency()
        {
            foreach (HxVolumetricCamera camera in UnityEngine.Object.FindObjectsOfType<HxVolumetricCamera>())
            {
                camera.transparencyDistance = 0;
            }
        }

        /// <summary>
        /// Turns a model on only when the config wants it and the profile had it on originally, and
        /// turns it off whenever the config does not want it. Example: grain enabled in the config
        /// but off in the authored profile stays off; grain disabled in the config is switched off
        /// regardless of the profile.
        /// </summary>
        void SetSettings(PostProcessingProfile ppp, PostProcessingModelType model)
        {
            bool enabled = IsModelEnabled(model);
            // Relies on UpdateCameras having filled _ppp for this profile first; otherwise the
            // dictionary indexer throws KeyNotFoundException.
            bool defaultEnabled = _ppp[ppp.GetInstanceID()][model];
            PostProcessingModel ppm = GetModelByType(ppp, model);

            if (enabled && defaultEnabled && !ppm.enabled) {
                ppm.enabled = true;
            } else if (!enabled && ppm.enabled)
            {
                ppm.enabled = false;
            }
        }

        PostProcessingModel GetModelByType(PostProcessingProfile ppp, PostProcessingModelType type)
        {
            switch (type)
            {
                case PostProcessingModelType.ScreenSpaceReflection:
                    return ppp.screenSpaceReflection;
                case PostProcessingModelType.Grain:
                    return ppp.grain;
                case PostProcessingModelType.AmbientOcclusion:
                    return ppp.ambientOcclusion;
            }
            throw new NotSupportedException("PPP Model " + type + " is not supported yet");
        }

        bool IsModelEnabled(PostProcessingModelType model)
        {
            switch (model)
            {
                case PostProcessingModelType.ScreenSpaceReflection:
                    if (UnityEngine.Application.isConsolePlatform || GameRoot.Platform == RuntimePlatform.OSXPlayer || GameRoot.Platform == RuntimePlatform.LinuxPlayer)
                    {
                        return false;
                    }
                    return false;
                case PostProcessingModelType.Grain:
                    // Grain is read from the config on every platform, which is why both
                    // registration methods register its key.
                    return _config.GetSetting<BoolConfigSetting>(CONFIG_KEY_PPP_GRAIN).BoolValue;
                case PostProcessingModelType.AmbientOcclusion:
                    // Consoles skip the config for ambient occlusion because its key is not
                    // registered there.
                    if (UnityEngine.Application.isConsolePlatform)
                    {
                        return true;
                    }
                    else
                    {
                        return _config.GetSetting<BoolConfigSetting>(CONFIG_KEY_PPP_AO).BoolValue;
                    }
            }
            throw new NotSupportedException("PPP Model " + model + " is not supported yet");
        }
    }
}
