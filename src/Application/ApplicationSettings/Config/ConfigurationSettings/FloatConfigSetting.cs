/*
 * Float setting that stores FloatValue and converts it to and from text with the invariant
 * culture, so 1.5 is always the text "1.5", whatever the locale.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class FloatConfigSetting : AbstractConfigSetting
    {
        public FloatConfigSetting(string key, float defaultValue)
            : base(key, defaultValue.ToString(CultureInfo.InvariantCulture))
        {
            // Assigned again after the base constructor, because the base constructor's Value
            // assignment is skipped when the default is approximately equal to the initial 0.
            FloatValue = defaultValue;
        }

        public float FloatValue { get; set; }

        public override string Value
        {
            get { return FloatValue.ToString(CultureInfo.InvariantCulture); }
            set
            {
                float newValue;
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue))
                {
                    // Mathf.Approximately counts near-equal floats as unchanged, so no change
                    // message is raised for them.
                    if (!Mathf.Approximately(newValue, FloatValue))
                    {
                        FloatValue = newValue;
                        RaiseValueChanged();
                    }
                }
            }
        }
        public override IEnumerable<string> PossibleValues
        {
            get { yield break; }
        }
    }
}
