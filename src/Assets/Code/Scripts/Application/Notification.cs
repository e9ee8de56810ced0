/*
 * Holds one notification's priority, its result actions and its text, and hooks the actions into
 * an input layer. GetText builds the text on each call, localized when a key and a localization
 * service exist, and Update runs an optional callback. OnDisable unregisters the actions and
 * footer elements it finds in NotificationResults, so called on the layer OnEnable used, with the
 * list unchanged, it removes what OnEnable added.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class Notification
    {
        private readonly string _locaKey;
        private readonly string _defaultText;
        private readonly string _additionalText;
        private readonly Action _onUpdate;

        /// <summary>
        /// A null results list becomes an empty one, so OnEnable and OnDisable iterate without a
        /// null check.
        /// </summary>
        public Notification(int priority, List<NotificationResult> notificationResults, string locaKey, string defaultText, string additionalText = "", Action onUpdate = null)
        {
            Priority = priority;
            NotificationResults = notificationResults ?? new List<NotificationResult>();
            _locaKey = locaKey;
            _defaultText = defaultText;
            _additionalText = additionalText;
            _onUpdate = onUpdate;
        }

        public int Priority { get; private set; }

        public List<NotificationResult> NotificationResults { get; private set; }

        public bool UseDynamicText { get; set; }

        public bool IsToolkitNotification { get; set; }

        /// <summary>
        /// Without a key or localization service the default text is used; with both, it is passed
        /// to LocalizeString as fallback. The additional text is always appended, e.g. "Saving"
        /// with "..." gives "Saving...".
        /// </summary>
        public string GetText()
        {
            var text = _defaultText ?? string.Empty;
            if (!string.IsNullOrEmpty(_locaKey))
            {
                var localization = ServiceLocator.GetService<ILocalizationService>();
                if (localization != null)
                {
                    text = localization.LocalizeString(_locaKey, _defaultText);
                }
            }

            return text + (_additionalText ?? string.Empty);
        }

        public void Update()
        {
            if (_onUpdate != null)
            {
                _onUpdate();
            }
        }

        public void OnEnable(IInputLayer inputLayer)
        {
            foreach (var result in NotificationResults)
            {
                inputLayer.RegisterAction(result.Action, result.Handler);
                inputLayer.AddFooterElement(result.FooterElement);
            }
        }

        public void OnDisable(IInputLayer inputLayer)
        {
            foreach (var result in NotificationResults)
            {
                inputLayer.UnregisterAction(result.Action, result.Handler);
                inputLayer.RemoveFooterElement(result.FooterElement);
            }
        }
    }
}
