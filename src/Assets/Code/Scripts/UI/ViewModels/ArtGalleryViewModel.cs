/*
 * Shows a single artwork in a scrollable view with its own input layer. SetImage sizes and shows
 * the texture, a per-frame in-game update scrolls it with two input axes, and the cancel action
 * plays a back sound and starts the menu state machine's Back transition. While shown it hides the
 * MainMenu and Extras views and pops the in-game menu toggle; when hidden it restores both in
 * reverse order.
 */
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class ArtGalleryViewModel : InputLayerViewModel
    {
        public Button CloseButton;
        public ScrollRect ScrollRect;

        private IMenuStateMachine _menuStateMachine;
        public RawImage Image;

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            base.Initialize(interfaceManager);
            ServiceLocator.GetService<IUpdateProvider>().RegisterUpdate(UpdateArtGallery, UpdateType.InGame);
        }

        public void SetImage(Texture texture, float scale)
        {
            Image.texture = texture;
            if (texture != null)
            {
                // Example: a 2048x1024 texture at scale 0.5 gives a 1024x512 rect.
                Image.rectTransform.sizeDelta = scale * new Vector2(texture.width, texture.height);
            }
            // A null texture hides the image and leaves its previous size in place.
            Image.enabled = texture != null;
        }

        protected override void CreateInputLayer()
        {
            base.CreateInputLayer();
            // Default navigation is off for this layer; scrolling is read from the axes in
            // UpdateArtGallery instead.
            InputLayer.UseDefaultNavigation = false;
        }

        private void UpdateArtGallery(float deltaTime)
        {
            // Nothing to scroll until the input layer exists and a texture is set.
            if (InputLayer == null || Image == null || Image.texture == null)
            {
                return;
            }
            // How far the texture exceeds the viewport on each axis, measured in texture pixels
            // rather than the scaled rect size.
            Vector2 overload = new Vector2(Image.texture.width, Image.texture.height) - ScrollRect.viewport.sizeDelta;
            float ratio = overload.y > 0 ? overload.x / overload.y : 1;
            // Dividing by the ratio evens out speed across axes: an overload of 2000 by 1000
            // pixels gives ratio 2, halving the horizontal normalized step so a full deflection
            // covers a similar pixel distance on both axes.
            float offsetHorizontal = deltaTime * InputLayer.GetAxis(InputAxis.ScrollArtGalleryHorizontal) / ratio;
            float offsetVertical = deltaTime * InputLayer.GetAxis(InputAxis.ScrollArtGalleryVertical);
            // Positions are clamped to 0..1, the two ends of the scroll range.
            ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(ScrollRect.horizontalNormalizedPosition + offsetHorizontal);
            ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(ScrollRect.verticalNormalizedPosition + offsetVertical);
        }

        protected override void RegisterActions()
        {
            base.RegisterActions();
            InputLayer.RegisterAction(InputAction.UICancel, OnAction, CloseButton);
            // The footer hint uses localization key ui_close with Close as the fallback text.
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_close", "Close");
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            handled |= base.OnAction(action, state, handled);
            // Only a fresh press that the base class did not handle is acted on here.
            if (state == InputState.Down && !handled)
            {
                switch (action)
                {
                    case InputAction.UICancel:
                        PlayUISound(UISoundType.ClickBack);
                        _menuStateMachine.StartTransition("Back");
                        handled = true;
                        break;
                    default:
                        Debug.LogWarning("action " + action + " not implemented");
                        break;
                }
            }
            return handled;
        }

        public override void OnShowStarted()
        {
            base.OnShowStarted();
            ServiceLocator.GetService<IIngameInputManager>().MenuToggle.Pop();
            // Hidden while the gallery is shown; OnHideFinished reactivates them.
            ViewModel.Find("MainMenu").gameObject.SetActive(false);
            ViewModel.Find("Extras").gameObject.SetActive(false);
        }

        public override void OnHideFinished()
        {
            ViewModel.Find("MainMenu").gameObject.SetActive(true);
            ViewModel.Find("Extras").gameObject.SetActive(true);
            // Push balances the Pop done in OnShowStarted.
            ServiceLocator.GetService<IIngameInputManager>().MenuToggle.Push();
            base.OnHideFinished();
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();
            // Inactive children are searched too, so the label is set even while the button is
            // hidden.
            CloseButton.GetComponentInChildren<Text>(true).text = Localize("ui_close", "Close");
        }
    }
}
