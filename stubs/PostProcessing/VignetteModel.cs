// Stand-in for Post-Processing Stack v1: VignetteModel, its intensity kept as set.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float intensity;
        }

        public Settings settings = new Settings { intensity = 0.45f };
    }
}
