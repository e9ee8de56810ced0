// Stand-in for Post-Processing Stack v1: ScreenSpaceReflectionModel, kept as switched.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class ScreenSpaceReflectionModel : PostProcessingModel
    {
    }
}
