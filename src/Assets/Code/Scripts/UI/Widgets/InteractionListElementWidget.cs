/*
 * Shows one entry of an interaction list: the entry's text, the input sprite for its action, a
 * fill bar for hold progress, and animator flags for hold and pressed states. Assigning Element
 * redraws the widget. Sprites come from the input manager obtained through the service locator, so
 * they match the current input type.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class InteractionListElementWidget : MonoBehaviour
    {
        public Image ActionImage;
        public Text ContentLabel;
        public Button MouseControlButton;

        public Image TimePressedImage;
        public Animator Animator;

        InteractionListElement _element;

        /// <summary>
        /// The setter redraws the widget, but later changes to the same element's fields only show
        /// after UpdateWidget is called again.
        /// </summary>
        public InteractionListElement Element { get { return _element; } set { _element = value; UpdateWidget(); } }

        public void UpdateWidget()
        {
            if (Element != null)
            {
                ContentLabel.text = Element.LocaKey;

                // A nonzero PressDuration marks a hold action. It gets the "NoBackground" sprite
                // variant and a visible progress fill, while a tap action gets the default sprite.
                if (Element.PressDuration != 0)
                {
                    ActionImage.sprite = GetSprite(Element.Action, "NoBackground");
                    // The image is hidden when the input manager has no sprite for this action.
                    ActionImage.enabled = ActionImage.sprite != null;

                    // The fill shows the share of the hold already done. For example, TimePressed
                    // 0.5 with PressDuration 2 gives 0.25.
                    TimePressedImage.fillAmount = Element.TimePressed / Element.PressDuration;
                    TimePressedImage.enabled = true;

                    // Animator parameters are only written once the animator is initialized;
                    // before that only the images and the label change.
                    if (Animator.isInitialized)
                    {
                        Animator.SetBool("IsLongPress", true);
                    }
                }
                else
                {
                    ActionImage.sprite = GetSprite(Element.Action);
                    ActionImage.enabled = ActionImage.sprite != null;

                    TimePressedImage.enabled = false;

                    if (Animator.isInitialized)
                    {
                        Animator.SetBool("IsLongPress", false);
                    }
                }

                if (Animator.isInitialized)
                {
                    Animator.SetBool("Pressed", Element.IsPressed);
                }
            }
            else
            {
                // With no element, the widget is blanked and the animator flags are reset to
                // false.
                ActionImage.sprite = null;
                ActionImage.enabled = false;

                ContentLabel.text = string.Empty;

                TimePressedImage.fillAmount = 0f;
                TimePressedImage.enabled = false;

                if (Animator.isInitialized)
                {
                    Animator.SetBool("IsLongPress", false);
                    Animator.SetBool("Pressed", false);
                }
            }
        }

        private Sprite GetSprite(InputAction action, string variantName = null)
        {
            IInputManager inputManager = ServiceLocator.GetService<IInputManager>();
            return inputManager.GetActionSpriteForCurrentInput(action, variantName);
        }

        private IInputManager InputManager
        {
            get { return ServiceLocator.GetService<IInputManager>(); }
        }

        private IMessageBus Bus
        {
            get { return ServiceLocator.GetService<IMessageBus>(); }
        }

        /// <summary>
        /// Drops any message bus subscriptions held by this widget. The null check covers the bus
        /// service being unavailable.
        /// </summary>
        private void OnDisable()
        {
            if (Bus != null)
                Bus.UnsubscribeAll(this);
        }
    }
}
