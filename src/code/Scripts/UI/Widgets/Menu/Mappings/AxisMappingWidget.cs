/*
 * Builds the row of axis keybinding widgets for one axis on the mappings screen. Setting
 * AxisMapping rebuilds the row through UpdateWidgets, which keeps one widget per assigned axis
 * plus a pool of empty "add" widgets sized by KeybindingSlotsClassic, showing only those for the
 * current input type. Each widget reports clicks on either half of the axis to ClickOnHalfAxis,
 * which passes the inverted flag to MappingsScreen to add a new axis or to replace the clicked
 * one. When a focused widget is removed or hidden, focus goes to the first widget still active.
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
    public class AxisMappingWidget : MonoBehaviour
    {
        public Text AxisLabel;

        public RectTransform KeybindingAxisParent;
        public KeybindingAxisWidget KeybindingAxisPrefab;

        public MappingsScreenViewModel MappingsScreen;

        private AxisMapping _axisMapping;

        /// <summary>
        /// Empty widgets used to add an axis; the pool only grows toward the slot count and is
        /// never destroyed here.
        /// </summary>
        private List<KeybindingAxisWidget> _addKeybindingAxes = new List<KeybindingAxisWidget>();
        /// <summary>
        /// One widget per entry of AssignedAxes, matched to it by index.
        /// </summary>
        private List<KeybindingAxisWidget> _keybindingAxes = new List<KeybindingAxisWidget>();

        public AxisMapping AxisMapping
        {
            get { return _axisMapping; }
            set
            {
                _axisMapping = value;
                UpdateWidgets();
            }
        }

        /// <summary>
        /// The OnClickHalfAxis subscription made here is undone in DestroyKeybindingAxisWidget, so
        /// widgets should be created and removed only through these two methods.
        /// </summary>
        private KeybindingAxisWidget CreateKeybindingAxisWidget()
        {
            KeybindingAxisWidget item = UserInterfaceManager.InstantiateUIElement(KeybindingAxisPrefab, KeybindingAxisParent);
            item.OnClickHalfAxis += ClickOnHalfAxis;
            return item;
        }

        /// <summary>
        /// Add widgets come first, and focus goes to the negative half of the first active widget;
        /// with none active, nothing is selected.
        /// </summary>
        private void SelectNextAxisButton()
        {
            foreach (KeybindingAxisWidget axisButton in _addKeybindingAxes)
            {
                if (axisButton.gameObject.activeInHierarchy)
                {
                    axisButton.NegativeAxisButton.Select();
                    return;
                }
            }
            foreach (KeybindingAxisWidget axisButton in _keybindingAxes)
            {
                if (axisButton.gameObject.activeInHierarchy)
                {
                    axisButton.NegativeAxisButton.Select();
                    return;
                }
            }
        }

        private void DestroyKeybindingAxisWidget(KeybindingAxisWidget widget)
        {
            widget.OnClickHalfAxis -= ClickOnHalfAxis;
            Destroy(widget.gameObject);
        }

        public void UpdateWidgets()
        {
            // With no mapping the assigned-axis widgets are destroyed, but the add pool stays
            // untouched.
            if (_axisMapping == null)
            {
                AxisLabel.text = "Axis";
                foreach (var widget in _keybindingAxes)
                {
                    DestroyKeybindingAxisWidget(widget);
                }
                _keybindingAxes.Clear();
                return;
            }

            AxisLabel.text = _axisMapping.Axis.ToString();

            // With 2 slots and 1 pooled widget, one more empty widget is created here.
            while (_addKeybindingAxes.Count < _axisMapping.KeybindingSlotsClassic)
            {
                var keybinding = CreateKeybindingAxisWidget();
                _addKeybindingAxes.Add(keybinding);
                keybinding.AssignedAxis = null;
            }
            // Widgets are reused by index and only the shortfall is created, so 2 axes over 3
            // widgets update two and leave the third for the trim below.
            for (int a = 0; a < _axisMapping.AssignedAxes.Count; a++)
            {
                if (a < _keybindingAxes.Count)
                {
                    _keybindingAxes[a].AssignedAxis = _axisMapping.AssignedAxes[a];
                }
                else if (a >= _keybindingAxes.Count)
                {
                    var keybinding = CreateKeybindingAxisWidget();
                    keybinding.AssignedAxis = _axisMapping.AssignedAxes[a];
                    _keybindingAxes.Add(keybinding);
                }
            }

            bool shouldSelect = false;

            // Removes surplus widgets from the end, noting whether one of them held focus.
            while (_keybindingAxes.Count > _axisMapping.AssignedAxes.Count)
            {
                if (_keybindingAxes.Last().IsSelected())
                {
                    shouldSelect = true;
                }
                DestroyKeybindingAxisWidget(_keybindingAxes.Last());
                _keybindingAxes.RemoveAt(_keybindingAxes.Count - 1);
            }

            // Only shown axes the user may assign count toward the classic slot limit.
            int visibleKeybindings = 0;
            foreach (var kb in _keybindingAxes)
            {
                // An axis is shown only when its provider's input type equals the screen's current
                // one.
                var active = kb.AssignedAxis.Provider.InputType == MappingsScreen.CurrentInputType;
                if (kb.IsSelected() && !active)
                    shouldSelect = true;
                kb.gameObject.SetActive(active);
                if (kb.AssignedAxis.AssignableByUser && kb.gameObject.activeInHierarchy)
                    ++visibleKeybindings;
            }
            if (MappingsScreen.CurrentInputType == InputType.Classic)
            {
                for (int a = 0; a < _addKeybindingAxes.Count; ++a)
                {
                    // Every add widget raises the count by one, so with 3 slots and 1 user axis
                    // the first two add widgets show (1 < 3, 2 < 3) and the third hides (3 < 3 is
                    // false).
                    var active = visibleKeybindings < _axisMapping.KeybindingSlotsClassic;
                    if (_addKeybindingAxes[a].IsSelected() && !active)
                        shouldSelect = true;
                    _addKeybindingAxes[a].gameObject.SetActive(active);
                    // Moving add widgets to the end keeps the empty slots after the assigned axes
                    // in the parent's order.
                    _addKeybindingAxes[a].transform.SetAsLastSibling();
                    ++visibleKeybindings;
                }
            }
            else
            {
                // Outside classic input every add widget is hidden.
                foreach (var w in _addKeybindingAxes)
                {
                    if (w.IsSelected())
                        shouldSelect = true;
                    w.gameObject.SetActive(false);
                }
            }

            // Focus moves only after every widget's visibility is settled.
            if (shouldSelect)
            {
                SelectNextAxisButton();
            }
        }

        /// <summary>
        /// The inverted flag tells which half of the axis was clicked, and it is passed through
        /// unchanged.
        /// </summary>
        public void ClickOnHalfAxis(KeybindingAxisWidget widget, bool inverted)
        {
            // A widget without an axis means add; otherwise its axis is the one replaced.
            if (widget.AssignedAxis == null)
            {
                MappingsScreen.AddAxisMappingAxis(_axisMapping, inverted);
            }
            else
            {
                MappingsScreen.ReplaceAxisMappingAxis(_axisMapping, widget.AssignedAxis, inverted);
            }
        }
    }
}
