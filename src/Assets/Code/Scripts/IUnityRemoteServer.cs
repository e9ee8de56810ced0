/*
 * Calls served to a remote side: logging, playing and stopping sequences, and listing scene
 * objects by usage, cameras, animations, visual states and scene object messages. It also
 * publishes messages and checks speech files and unknown localizations.
 */
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface IUnityRemoteServer
    {
        void Log(string text);

        void PlaySequence(string sequenceId);

        void StopSequence();

        string[] GetSceneObjects(SceneObjectUsage usage);

        string[] GetCameras();

        AnimationDetails[] GetAnimationInfo(string sceneObjectId);

        string[] GetVisualStates(string sceneObjectId);

        string[] GetSceneObjectMessages(string sceneObjectId);

        void PublishMessage<TMessage>(TMessage message) where TMessage : class, IMessage;

        bool HasSpeechFile(string speechFileId);

        string[][] GetUnknownLocalizations();
    }
}
