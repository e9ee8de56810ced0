using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using UnityEngine.EventSystems;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    /// <summary>
    /// This class is a widget in the settings menu that represents a group of key mappings. It allows
    /// users to assign keys to actions, etc.
    /// </summary>
    public class MappingsGroupWidget : MonoBehaviour
    {
        /// <summary>
        /// The label that shows the name of the mappings group widget.
        /// </summary>
        public Text TitleLabel;

        /// <summary>
        /// The transform to add new action and axis mapping widgets to. This should be 
        /// the child transform that provides the layout for the whole group.
        /// </summary>
        public RectTransform ContentParent;

        /// <summary>
        /// The action mapping widgets we spawned for the current group mapping.
        /// </summary>
        public Dictionary<InputAction, ActionMappingWidget> ActionMappings = new Dictionary<InputAction, ActionMappingWidget>();

        /// <summary>
        /// The axis mapping widgets we spwaned for the current group mapping
        /// </summary>
        public Dictionary<InputAxis, AxisMappingWidget> AxisMappings = new Dictionary<InputAxis, AxisMappingWidget>();

        /// <summary>
        /// This is the mappings group this widget is displaying.
        /// </summary>
        public MappingsGroup MappingsGroup
        {
            get
            {
                return _mappingsGroup;
            }
            set
            {
                _mappingsGroup = value;
                TitleLabel.text = _mappingsGroup.ToString();
            }
        }

        private MappingsGroup _mappingsGroup;
    }
}
