// Stand-in for Post-Processing Stack v1: ColorGradingModel, its settings kept.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        public enum Tonemapper
        {
            None,
            ACES,
            Neutral
        }

        public enum ColorWheelMode
        {
            Linear,
            Log
        }

        [Serializable]
        public struct TonemappingSettings
        {
            public Tonemapper tonemapper;
            public float neutralBlackIn;
            public float neutralWhiteIn;
            public float neutralBlackOut;
            public float neutralWhiteOut;
            public float neutralWhiteLevel;
            public float neutralWhiteClip;

            public static TonemappingSettings defaultSettings
            {
                get
                {
                    return new TonemappingSettings
                    {
                        tonemapper = Tonemapper.Neutral,
                        neutralBlackIn = 0.02f,
                        neutralWhiteIn = 10f,
                        neutralBlackOut = 0f,
                        neutralWhiteOut = 10f,
                        neutralWhiteLevel = 5.3f,
                        neutralWhiteClip = 10f
                    };
                }
            }
        }

        [Serializable]
        public struct BasicSettings
        {
            public float postExposure;
            public float temperature;
            public float tint;
            public float hueShift;
            public float saturation;
            public float contrast;

            public static BasicSettings defaultSettings
            {
                get { return new BasicSettings { saturation = 1f, contrast = 1f }; }
            }
        }

        [Serializable]
        public struct ChannelMixerSettings
        {
            public Vector3 red;
            public Vector3 green;
            public Vector3 blue;

            public static ChannelMixerSettings defaultSettings
            {
                get
                {
                    return new ChannelMixerSettings
                    {
                        red = new Vector3(1f, 0f, 0f),
                        green = new Vector3(0f, 1f, 0f),
                        blue = new Vector3(0f, 0f, 1f)
                    };
                }
            }
        }

        [Serializable]
        public struct LogWheelsSettings
        {
            public Color slope;
            public Color power;
            public Color offset;
        }

        [Serializable]
        public struct LinearWheelsSettings
        {
            public Color lift;
            public Color gamma;
            public Color gain;
        }

        [Serializable]
        public struct ColorWheelsSettings
        {
            public ColorWheelMode mode;
            public LogWheelsSettings log;
            public LinearWheelsSettings linear;

            public static ColorWheelsSettings defaultSettings
            {
                get { return new ColorWheelsSettings { mode = ColorWheelMode.Log }; }
            }
        }

        // The curves are copied whole by the callers, never read.
        [Serializable]
        public struct CurvesSettings
        {
        }

        [Serializable]
        public struct Settings
        {
            public TonemappingSettings tonemapping;
            public BasicSettings basic;
            public ChannelMixerSettings channelMixer;
            public ColorWheelsSettings colorWheels;
            public CurvesSettings curves;

            public static Settings defaultSettings
            {
                get
                {
                    // Curves are left at their empty default here; in Post-Processing Stack v1,
                    // the default settings also fill in the default curves.
                    return new Settings
                    {
                        tonemapping = TonemappingSettings.defaultSettings,
                        basic = BasicSettings.defaultSettings,
                        channelMixer = ChannelMixerSettings.defaultSettings,
                        colorWheels = ColorWheelsSettings.defaultSettings
                    };
                }
            }
        }

        [SerializeField]
        private Settings _settings = Settings.defaultSettings;

        public Settings settings
        {
            get { return _settings; }
            // Here this only stores the value; in Post-Processing Stack v1, setting the settings
            // also calls OnValidate, which marks the model dirty so its lookup texture is rebuilt.
            set { _settings = value; }
        }
    }
}
