/*
 * Builds the row of keybinding buttons for one action on the mappings screen. Setting
 * ActionMapping rebuilds the row through UpdateWidgets, which keeps one button per assigned
 * binding plus a pool of empty "add" buttons sized by KeybindingSlotsClassic, and shows only those
 * that match the screen's current input type. Clicks on any button come back to ClickOnButton,
 * which asks MappingsScreen to add a binding when the button is empty or to replace its binding
 * otherwise. A button that is removed or hidden while focused hands focus to the first button
 * still active.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class ActionMappingWidget : MonoBehaviour
    {
        public Text ActionLabel;

        public RectTransform KeybindingButtonParent;
        public KeybindingButtonWidget KeybindingButtonPrefab;

        public MappingsScreenViewModel MappingsScreen;

        private ActionMapping _actionMapping;

        /// <summary>
        /// Empty buttons used to add a binding; this pool grows up to the slot count, and nothing
        /// in this class destroys them.
        /// </summary>
        private List<KeybindingButtonWidget> _addKeybindingButtons = new List<KeybindingButtonWidget>();
        /// <summary>
        /// One button per entry of AssignedButtons, matched to it by index.
        /// </summary>
        private List<KeybindingButtonWidget> _keybindingButtons = new List<KeybindingButtonWidget>();

        public ActionMapping ActionMapping
        {
            get { return _actionMapping; }
            set
            {
                _actionMapping = value;
                UpdateWidgets();
            }
        }

        /// <summary>
        /// Every button is subscribed to ClickOnButton here, and DestroyKeybindingButtonWidget
        /// removes that handler before destroying it, so buttons should be made and removed only
        /// through this pair.
        /// </summary>
        private KeybindingButtonWidget CreateKeybindingButtonWidget()
        {
            KeybindingButtonWidget item = UserInterfaceManager.InstantiateUIElement(KeybindingButtonPrefab, KeybindingButtonParent);
            item.OnClick += ClickOnButton;
            return item;
        }

        /// <summary>
        /// Add buttons are tried first, so focus lands on an empty slot when one is shown; if no
        /// button is active, nothing is selected.
        /// </summary>
        private void SelectNextButton()
        {
            foreach (KeybindingButtonWidget button in _addKeybindingButtons)
            {
                if (button.gameObject.activeInHierarchy)
                {
                    button.Button.Select();
                    return;
                }
            }
            foreach (KeybindingButtonWidget button in _keybindingButtons)
            {
                if (button.gameObject.activeInHierarchy)
                {
                    button.Button.Select();
                    return;
                }
            }
        }

        private void DestroyKeybindingButtonWidget(KeybindingButtonWidget widget)
        {
            widget.OnClick -= ClickOnButton;
            Destroy(widget.gameObject);
        }

        public void UpdateWidgets()
        {
            // With no mapping the binding buttons are destroyed, while the add buttons are left as
            // they are.
            if (_actionMapping == null)
            {
                ActionLabel.text = "Action";
                foreach (var widget in _keybindingButtons)
                {
                    DestroyKeybindingButtonWidget(widget);
                }
                _keybindingButtons.Clear();
                return;
            }

            ActionLabel.text = _actionMapping.Action.ToString();

            // Tops up the add pool; with 2 slots and none pooled, two empty buttons are created.
            while (_addKeybindingButtons.Count < _actionMapping.KeybindingSlotsClassic)
            {
                var keybinding = CreateKeybindingButtonWidget();
                _addKeybindingButtons.Add(keybinding);
                keybinding.AssignedButton = null;
            }
            // Existing buttons are reused by index and only missing ones are created, so 3
            // bindings over 1 button update one button and create two.
            for (int a = 0; a < _actionMapping.AssignedButtons.Count; a++)
            {
                if (a < _keybindingButtons.Count)
                {
                    _keybindingButtons[a].AssignedButton = _actionMapping.AssignedButtons[a];
                }
                else if (a >= _keybindingButtons.Count)
                {
                    var keybinding = CreateKeybindingButtonWidget();
                    keybinding.AssignedButton = _actionMapping.AssignedButtons[a];
                    _keybindingButtons.Add(keybinding);
                }
            }

            bool shouldSelect = false;

            // Trims surplus buttons from the end; focus lost this way is restored only after all
            // visibility changes are made.
            while (_keybindingButtons.Count > _actionMapping.AssignedButtons.Count)
            {
                if (_keybindingButtons.Last().IsSelected())
                {
                    shouldSelect = true;
                }
                DestroyKeybindingButtonWidget(_keybindingButtons.Last());
                _keybindingButtons.RemoveAt(_keybindingButtons.Count - 1);
            }

            // Counts only shown bindings the user can assign, so fixed bindings do not take up
            // classic slots.
            int visibleKeybindings = 0;
            foreach (var kb in _keybindingButtons)
            {
                // A binding is shown only when its provider's input type equals the screen's
                // current one.
                var active = kb.AssignedButton.Provider.InputType == MappingsScreen.CurrentInputType;
                if (kb.IsSelected() && !active)
                    shouldSelect = true;
                kb.gameObject.SetActive(active);
                if (kb.AssignedButton.AssignableByUser && kb.gameObject.activeInHierarchy)
                    ++visibleKeybindings;
            }
            if (MappingsScreen.CurrentInputType == InputType.Classic)
            {
                for (int a = 0; a < _addKeybindingButtons.Count; ++a)
                {
                    // Each add button counts as one more visible entry: with 2 slots and 1 user
                    // binding, the first add button shows (1 < 2) and the second hides (2 < 2 is
                    // false).
                    var active = visibleKeybindings < _actionMapping.KeybindingSlotsClassic;
                    if (_addKeybindingButtons[a].IsSelected() && !active)
                        shouldSelect = true;
                    _addKeybindingButtons[a].gameObject.SetActive(active);
                    // Moving each add button to the end keeps the empty slots after the binding
                    // buttons in the parent's order.
                    _addKeybindingButtons[a].transform.SetAsLastSibling();
                    ++visibleKeybindings;
                }
            }
            else
            {
                // Outside classic input every add button is hidden.
                foreach (var w in _addKeybindingButtons)
                {
                    if (w.IsSelected())
                        shouldSelect = true;
                    w.gameObject.SetActive(false);
                }
            }

            // Selection waits until every button's state is final, so SelectNextButton sees the
            // real active set.
            if (shouldSelect)
            {
                SelectNextButton();
            }
        }

        public void ClickOnButton(KeybindingButtonWidget widget)
        {
            // A button without a binding means add; otherwise its binding is the one replaced.
            if (widget.AssignedButton == null)
            {
                MappingsScreen.AddActionMappingButton(_actionMapping);
            }
            else
            {
                MappingsScreen.ReplaceActionMappingButton(_actionMapping, widget.AssignedButton);
            }
        }
    }
}
