/*
 * Keeps a GameObject active only while the current input type matches InputType. Initialize,
 * called once with a message bus and input manager, subscribes to InputTypeChangedMessage and sets
 * the initial state; the handler then toggles activity on each change, and OnDestroy removes the
 * subscription by its stored id. A second Initialize call only logs a warning.
 */
using UnityEngine;
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.GameCoreLib;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    public class OnlySpecificInputType : MonoBehaviour
    {
        private bool _initialized = false;
        private IInputManager _input;
        private IMessageBus _bus;
        /// <summary>
        /// Subscription id needed to unsubscribe in OnDestroy.
        /// </summary>
        private Guid _inputTypeChangedGuid;
        
        public InputType InputType = InputType.Controller;


        private void OnEnable()
        {
            if (_initialized && _input != null)
            {
                // Re-checks whenever something else activates the object, turning it back off if
                // the input type does not match.
                gameObject.SetActive(_input.InputType == InputType);
            }
        }

        public void Initialize(IMessageBus bus, IInputManager input)
        {
            if (bus == null)
            {
                Debug.LogWarning("bus == null");
            }
            if (input == null)
            {
                Debug.LogWarning("input == null");
            }
            if (!_initialized)
            {
                _bus = bus;
                _input = input;
                // The subscription stays while the object is inactive, which lets a later message
                // reactivate it.
                _inputTypeChangedGuid = _bus.Subscribe<InputTypeChangedMessage>(OnInputTypeChangedMessage, null);
                gameObject.SetActive(_input.InputType == InputType);
                _initialized = true;
            }
            else
            {
                Debug.LogWarning("already initialized");
            }
        }

        private void OnDestroy()
        {
            if (_initialized && _bus != null)
            {
                _bus.Unsubscribe<InputTypeChangedMessage>(_inputTypeChangedGuid);
            }
        }

        private void OnInputTypeChangedMessage(InputTypeChangedMessage message)
        {
            if (_initialized)
            {
                gameObject.SetActive(message.InputType == InputType);
            }
        }
    }
}
