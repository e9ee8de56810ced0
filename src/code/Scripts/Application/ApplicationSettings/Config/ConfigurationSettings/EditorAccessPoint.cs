/*
 * String setting that is never written to or read from the XML document: ShouldWrite is false, and
 * Serialize and Deserialize do nothing.
 */
using GalsaNia.GameCoreLib.Util;
using System;
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class UnserializedConfigSetting : BaseConfigSetting
    {
        public UnserializedConfigSetting(string key, string defaultValue, Func<IEnumerable<string>> valueProvider) :
           base(key, defaultValue, valueProvider)
        {
        }

        public override bool ShouldWrite
        {
            get { return false; }
        }

        public override void Serialize(XmlHelper doc)
        {
        }

        public override void Deserialize(XmlHelper doc)
        {
        }

        /// <summary>
        /// Revert keeps the current Value instead of going back to PersistentValue, while the
        /// inherited Apply still updates PersistentValue.
        /// </summary>
        public override void Revert()
        {
        }
    }
}
