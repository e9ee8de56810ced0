// Stand-in for Post-Processing Stack v1: GrainModel, kept as switched.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class GrainModel : PostProcessingModel
    {
    }
}
