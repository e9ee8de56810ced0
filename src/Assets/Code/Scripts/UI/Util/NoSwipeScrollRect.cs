using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    // A scroll rect that can't be dragged (swiped); it scrolls only by code, buttons, axes or the scroll wheel.
    public class NoSwipeScrollRect : ScrollRect
    {
        public override void OnBeginDrag(PointerEventData eventData)
        {
        }

        public override void OnDrag(PointerEventData eventData)
        {
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
