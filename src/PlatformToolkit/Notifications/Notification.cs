/*
 * A notice the toolkit hands to the game, holding its type, the options offered and a callback
 * that runs when one is picked.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.PlatformToolkit.Notifications
{
    public class Notification
    {
        private readonly Action<NotificationOptions> _optionSelected;

        public Notification(NotificationType type, NotificationOptions[] options, Action<NotificationOptions> optionSelected)
        {
            Type = type;
            // The array is kept as passed in; SelectOption doesn't check that an option is in it.
            Options = options;
            _optionSelected = optionSelected;
        }

        public NotificationType Type { get; private set; }

        public IEnumerable<NotificationOptions> Options { get; private set; }

        public void SelectOption(NotificationOptions option)
        {
            // A notification built without a callback ignores the selection.
            if (_optionSelected != null)
            {
                _optionSelected(option);
            }
        }
    }
}
