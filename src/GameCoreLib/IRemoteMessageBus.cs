/*
 * Entry point for messages from a remote side; MessageBus republishes them on the main thread.
 */
namespace GalsaNia.GameCoreLib
{
    public interface IRemoteMessageBus
    {
        void RecieveRemoteMessage(IMessage message);
    }
}
