// Stand-in for the Unity engine: IEventSystemHandler, the base of the interfaces that receive UI events.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
