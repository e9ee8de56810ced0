// Stand-in for Post-Processing Stack v1: PostProcessingBehaviour, a camera's profile holder; nothing renders.
namespace UnityEngine.PostProcessing
{
    [RequireComponent(typeof(Camera))]
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
