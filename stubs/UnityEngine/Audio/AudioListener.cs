// Stand-in for the Unity engine: AudioListener, the scene's ear; with no sound output it only marks where one is.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
    }
}
