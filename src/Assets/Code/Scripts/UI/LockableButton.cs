using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    // A toggle that stays on once it is pressed: turning it on selects it in the list it belongs to,
    // pressing it again while it is on clicks the selected button.
    public class LockableButton : Toggle
    {
        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(OnValueChanged);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            Press();
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            Press();
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            if (isOn)
            {
                var list = GetComponentInParent<ILockableButtonList>();
                if (list != null)
                {
                    list.ClickOnSelectedButton(this);
                }
            }
            else
            {
                isOn = true;
            }
        }

        private void OnValueChanged(bool value)
        {
            if (!value)
            {
                return;
            }

            var list = GetComponentInParent<ILockableButtonList>();
            if (list != null)
            {
                list.SetSelectedButton(this);
            }
        }
    }
}
