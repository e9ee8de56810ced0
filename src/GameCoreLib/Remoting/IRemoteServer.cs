/*
 * Marker interface; it declares no members.
 */
namespace GalsaNia.GameCoreLib.Remoting
{
    public interface IRemoteServer
    {
    }
}
