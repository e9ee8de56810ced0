// Stand-in for Post-Processing Stack v1: AmbientOcclusionModel, its settings kept.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel
    {
        public enum SampleCount
        {
            Lowest = 3,
            Low = 6,
            Medium = 10,
            High = 16
        }

        /// <summary>
        /// Keeps only the sample count; the package also has intensity and radius.
        /// </summary>
        [Serializable]
        public struct Settings
        {
            public SampleCount sampleCount;

            public static Settings defaultSettings
            {
                get { return new Settings { sampleCount = SampleCount.Medium }; }
            }
        }

        [SerializeField]
        private Settings _settings = Settings.defaultSettings;

        public Settings settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
    }
}
