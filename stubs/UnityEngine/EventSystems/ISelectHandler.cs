// Stand-in for the Unity engine: ISelectHandler, receives becoming the selected object.
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
