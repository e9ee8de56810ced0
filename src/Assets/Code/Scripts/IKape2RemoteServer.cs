/*
 * Adds nothing to IRemoteServer; it only gives a distinct type.
 */
using GalsaNia.GameCoreLib.Remoting;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface IKape2RemoteServer : IRemoteServer
    {
    }
}
