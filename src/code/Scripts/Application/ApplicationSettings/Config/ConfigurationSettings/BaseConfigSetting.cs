/*
 * String setting whose allowed values come from a delegate given at construction.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class BaseConfigSetting : AbstractConfigSetting
    {
        private readonly Func<IEnumerable<string>> _valueProvider;

        public BaseConfigSetting(string key, string defaultValue, Func<IEnumerable<string>> valueProvider) :
            base(key, defaultValue)
        {
            _valueProvider = valueProvider;
        }

        public override IEnumerable<string> PossibleValues
        {
            get
            {
                // The delegate is called on every read, so callers get its current output rather
                // than a stored list.
                return _valueProvider();
            }
        }
    }
}
