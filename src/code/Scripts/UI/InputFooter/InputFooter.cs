/*
 * Shows a footer of input hints, each a button sprite plus localized text for an input action. The
 * component keeps a list of FooterElement entries. It rebuilds all child widgets from that list on
 * each add or remove, and on each controller or input-type change message. In Start it fetches the
 * input and localization services, registers itself as IInputFooter and subscribes to both
 * messages; OnDestroy unsubscribes everything. Controller-only elements are skipped unless the
 * input type is Controller. A widget with no sprite for the current input is created but hidden.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    [System.Serializable]
    public struct FooterElement
    {
        public InputAction Action;

        /// <summary>
        /// OnlyInputTypeController defaults to true, so elements built with this constructor show
        /// only for controller input unless told otherwise.
        /// </summary>
        public FooterElement(InputAction action, string locaKey, string defaultText, string spriteVariant = null,
            bool onlyInputTypeController = true)
        {
            LocaKey = locaKey;
            Action = action;
            DefaultText = defaultText;
            SpriteVariant = spriteVariant;
            OnlyInputTypeController = onlyInputTypeController;
        }

        public string LocaKey;
        public string DefaultText;
        public string SpriteVariant;
        public bool   OnlyInputTypeController;
    }

    public class InputFooter : MonoBehaviour, IInputFooter
    {
        public GameObject  FooterElementPrefab;
        public RectTransform FooterElementParent;

        private List<FooterElement> _elements = new List<FooterElement>();
        private IInputManager       _input;
        private ILocalizationService _localizationService;

        public float Height => (transform as RectTransform).rect.height;

        private void Start()
        {
            _input = ServiceLocator.GetService<IInputManager>();
            _localizationService = ServiceLocator.GetService<ILocalizationService>();
            ServiceLocator.Instance.RegisterInstance<IInputFooter>(null, this);

            ServiceLocator.GetService<IMessageBus>().Subscribe<RewiredControllerChangedMessage>(OnControllerChanged);
            ServiceLocator.GetService<IMessageBus>().Subscribe<InputTypeChangedMessage>(OnInputTypeChanged);
        }

        private void OnDestroy()
        {
            ServiceLocator.GetService<IMessageBus>().UnsubscribeAll(this);
        }

        public void AddFooterElement(InputAction action, string locaKey, string defaultText)
        {
            var element = new FooterElement(action, locaKey, defaultText);
            _elements.Add(element);
            UpdateFooter();
        }

        public void RemoveFooterElement(InputAction action, string locaKey)
        {
            // Every entry matching both the action and the key is removed, duplicates included;
            // only a miss is logged.
            if (_elements.RemoveAll(element => element.Action == action && element.LocaKey == locaKey) > 0)
            {
                UpdateFooter();
            }
            else
            {
                UnityEngine.Debug.LogError($"Could not remove footer element {locaKey}");
            }
        }

        public void AddFooterElements(List<FooterElement> elements)
        {
            _elements.AddRange(elements);
            UpdateFooter();
        }

        public void RemoveFooterElements(List<FooterElement> elements)
        {
            foreach (var element in elements)
            {
                // List.Remove uses struct equality, so an entry is removed only if every field
                // matches, including sprite variant and controller flag. At most one entry is
                // removed for each element passed in.
                if (_elements.Remove(element) == false)
                {
                    UnityEngine.Debug.LogError($"Could not remove footer element {element.LocaKey}");
                }
            }

            UpdateFooter();
        }

        public void UpdateFooter()
        {
            // Widgets are recreated from scratch instead of updated. Destroy is deferred to the
            // end of the frame, so the old children remain until then.
            Clear();
            foreach (var element in _elements)
            {
                Add(element);
            }
        }

        private void Clear()
        {
            foreach (Transform child in FooterElementParent.transform)
            {
                Destroy(child.gameObject);
            }
        }

        private void OnControllerChanged(RewiredControllerChangedMessage obj)
        {
            UpdateFooter();
        }

        private void OnInputTypeChanged(InputTypeChangedMessage obj)
        {
            UpdateFooter();
        }

        private void Add(FooterElement element)
        {
            if (_input.InputType != InputType.Controller && element.OnlyInputTypeController)
            {
                return;
            }

            GameObject child = UserInterfaceManager.InstantiateUIElement(FooterElementPrefab, FooterElementParent);
            var key = child.GetComponentInChildren<Image>();
            key.sprite = GetSprite(element);

            var description = child.GetComponentInChildren<Text>();

            description.text = _localizationService.LocalizeString(element.LocaKey, element.DefaultText);

            // The widget is hidden when the input manager returns no sprite for this action and
            // variant.
            child.SetActive(key.sprite != null);
        }


        private Sprite GetSprite(FooterElement element)
        {
            return _input.GetActionSpriteForCurrentInput(element.Action, element.SpriteVariant);
        }
    }
}
