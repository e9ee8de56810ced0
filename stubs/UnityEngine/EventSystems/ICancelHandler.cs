// Stand-in for the Unity engine: ICancelHandler, receives the cancel input.
namespace UnityEngine.EventSystems
{
    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}
