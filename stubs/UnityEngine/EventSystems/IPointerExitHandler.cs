// Stand-in for the Unity engine: IPointerExitHandler, receives the pointer leaving.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
