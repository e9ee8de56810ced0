// Stand-in for the Unity engine: IPointerEnterHandler, receives the pointer entering.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
