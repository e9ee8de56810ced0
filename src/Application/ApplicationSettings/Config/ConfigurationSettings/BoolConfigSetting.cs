/*
 * Boolean setting that keeps its state in BoolValue and gives it to the base class as the strings
 * that bool.ToString produces, True and False.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class BoolConfigSetting : AbstractConfigSetting
    {
        public BoolConfigSetting(string key, bool defaultValue)
            : base(key, defaultValue.ToString())
        {
        }

        public bool BoolValue { get; set; }

        public override string Value
        {
            get { return BoolValue.ToString(); }
            set
            {
                bool newValue;
                // Text that bool.TryParse rejects is ignored, and setting the value already held
                // raises no message. The base constructor assigns Value, so a default of true
                // raises one change message during construction.
                if (bool.TryParse(value, out newValue))
                {
                    if (BoolValue != newValue)
                    {
                        BoolValue = newValue;
                        RaiseValueChanged();
                    }
                }
            }
        }

        public override IEnumerable<string> PossibleValues
        {
            get
            {
                yield return true.ToString();
                yield return false.ToString();
            }
        
    }
}
}
