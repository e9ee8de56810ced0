// Stand-in for the Unity engine: IDeselectHandler, receives losing the selection.
namespace UnityEngine.EventSystems
{
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
