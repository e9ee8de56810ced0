// Stand-in for Post-Processing Stack v1: MotionBlurModel, kept as switched.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class MotionBlurModel : PostProcessingModel
    {
    }
}
