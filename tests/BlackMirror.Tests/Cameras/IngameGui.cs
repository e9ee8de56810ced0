using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BlackMirror.Tests.Cameras
{
    // The parts of the GUI scene (engine content, not shipped) that the ingame input layers and fades need.
    public static class IngameGui
    {
        // Builds the event system, the screen fader and the input footer, then makes the ingame input layers as the
        // user interface manager does once the GUI scene is loaded.
        public static IIngameInputManager IngameInput()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var fader = new GameObject("ScreenFader");
            // Components added to an inactive object wait with Awake until it is activated, so the
            // fader starts with its image already set.
            fader.SetActive(false);
            fader.AddComponent<ScreenFader>().FullScreenImage = fader.AddComponent<Image>();
            fader.SetActive(true);
            var footerElement = new GameObject("FooterElement");
            footerElement.AddComponent<Image>();
            footerElement.AddComponent<Text>();
            // The footer is a UI element, so its RectTransform is added before the InputFooter.
            var footer = new GameObject("InputFooter").AddComponent<RectTransform>().gameObject.AddComponent<InputFooter>();
            footer.FooterElementPrefab = footerElement;
            footer.FooterElementParent = new GameObject("FooterElements").AddComponent<RectTransform>();
            // The footer registers itself as a service only in the frames that follow, and the
            // input layers are made only once it is registered.
            Frames.Until(() => ServiceLocator.GetService<IInputFooter>() != null);

            var input = ServiceLocator.GetService<IIngameInputManager>();
            input.Initialize();
            return input;
        }
    }
}
