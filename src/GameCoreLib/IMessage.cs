/*
 * Every bus message carries the object that sent it.
 */
namespace GalsaNia.GameCoreLib
{
    public interface IMessage
    {
        object Sender { get; }
    }
}
