/*
 * Shows a notification text with an optional row of buttons built from NotificationResult entries,
 * each wired to its own handler. While the view is enabled, the UI screen camera is grey-scaled
 * and blurred behind it, and disabling the view removes both effects. SetButtons replaces any
 * earlier buttons, and the button row is hidden when the list is empty.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class NotificationViewModel : ViewModel
    {
        public Text Label;

        public RectTransform ButtonParent;
        public Button ButtonPrefab;

        public NotificationViewModel() : base()
        {
        }

        public string Description
        {
            get { return Label.text; }
            set { Label.text = value; }
        }

        private void OnEnable()
        {
            Camera screenCamera = UserInterfaceManager.FindUICamera("UIScreenCamera");
            screenCamera.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = true;
            screenCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;
        }

        private void OnDisable()
        {
            Camera screenCamera = UserInterfaceManager.FindUICamera("UIScreenCamera");
            screenCamera.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>().enabled = false;
            screenCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
        }

        public void ClearButtons()
        {
            foreach (Transform child in ButtonParent)
            {
                // Unity's Destroy takes effect after the current update, so the old children
                // disappear only later, while the row is hidden at once.
                Destroy(child.gameObject);
            }

            ButtonParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Allows for displaying several buttons that each act on their own, used e.g. for load game screen on game over
        /// </summary>
        public void SetButtons(List<NotificationResult> notificationResults)
        {
            ClearButtons();

            if (notificationResults.Count > 0)
                ButtonParent.gameObject.SetActive(true);

            foreach (var notificationResult in notificationResults)
            {
                CreateButton(ButtonParent, notificationResult);
            }
        }

        private Button CreateButton(RectTransform parent, NotificationResult result)
        {
            var button = UserInterfaceManager.InstantiateUIElement(ButtonPrefab, parent);
            button.name = result.Action.ToString();

            // Resets scale and local position after the button is placed under the parent, so each
            // new button starts from the same transform.
            button.transform.localScale = Vector3.one;
            button.transform.localPosition = Vector3.zero;

            // A click calls the handler with the result's action, an Activated state and handled
            // false, which are the same arguments an input action handler receives.
            button.onClick.AddListener(() => result.Handler(result.Action, InputState.Activated, false));

            // The label uses the result's footer element key and its default text.
            button.GetComponentInChildren<Text>().text = Localize(result.FooterElement.LocaKey, result.FooterElement.DefaultText);

            return button;
        }
    }
}
