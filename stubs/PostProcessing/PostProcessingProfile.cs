// Stand-in for Post-Processing Stack v1: PostProcessingProfile, the asset keeping each effect's model.
namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// The package's profile also has bloom, fog and depth of field.
    /// </summary>
    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public GrainModel grain = new GrainModel();
        public VignetteModel vignette = new VignetteModel();
    }
}
