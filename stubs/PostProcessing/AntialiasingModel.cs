// Stand-in for Post-Processing Stack v1: AntialiasingModel, its settings kept.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class AntialiasingModel : PostProcessingModel
    {
        public enum Method
        {
            Fxaa,
            Taa
        }

        /// <summary>
        /// Keeps only the method, not the package's FXAA and TAA settings.
        /// </summary>
        [Serializable]
        public struct Settings
        {
            public Method method;

            public static Settings defaultSettings
            {
                get { return new Settings { method = Method.Fxaa }; }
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
