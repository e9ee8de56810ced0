using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Util;
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    /// <summary>
    /// Base class for persistant application settings. 
    /// Responsible for notifying GUI / Logic of changes. 
    /// Provides methods to serialize and deserialize values stored in app config
    /// </summary>
    public abstract class AbstractConfigSetting
    {
        private string _value;

        protected AbstractConfigSetting(string key, string defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
            Value = defaultValue;
            PersistentValue = Value;
        }

        /// <summary>
        /// The unique key associated with the value.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Provides access to the stringified value of the temporary configuration
        /// </summary>
        public virtual string Value
        {
            get { return _value; }
            set
            {
                if (!string.IsNullOrEmpty(value) && _value != value)
                {
                    _value = value;
                    RaiseValueChanged();
                }
            }
        }

        /// <summary>
        /// Provides access to the stringified value of the current session (i.e. for reverting the configuration)
        /// </summary>
        public string PersistentValue { get; protected set; }

        /// <summary>
        /// Default value of the setting. Used by Application.ConfigOverrides to determine if writing is nessessary
        /// </summary>
        public string DefaultValue { get; private set; }

        public abstract IEnumerable<string> PossibleValues { get; }

        /// <summary>
        /// True iff PersistentValue is not set to Default
        /// </summary>
        public virtual bool ShouldWrite
        {
            get { return PersistentValue != DefaultValue; }
        }

        /// <summary>
        /// True iff value has changed since last Serialization or Deserialization
        /// </summary>
        public bool WasChanged
        {
            get { return Value != PersistentValue; }
        }

        /// <summary>
        /// Revert any changes back to value of PersistentValue (by default)
        /// </summary>
        public virtual void Revert()
        {
            Value = PersistentValue;
        }

        public virtual void Apply()
        {
            PersistentValue = Value;
        }

        /// <summary>
        /// Serializes .PersistentValue back to the document 
        /// </summary>
        /// <param name="doc">XmlDocument containing the serialized values</param>
        public virtual void Serialize(XmlHelper doc)
        {
            doc.SetValue(PersistentValue);
        }

        /// <summary>
        /// Deserializes  values back into .Value  for use in config
        /// </summary>
        /// <param name="doc">XmlDocument containing the serialized values</param>
        public virtual void Deserialize(XmlHelper doc)
        {
            PersistentValue = doc.GetText();
            Value = PersistentValue;
        }

        protected void RaiseValueChanged()
        {
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.Publish(new ConfigTempChangedMessage(this, Key, Value));
        }

        public override string ToString()
        {
            return Key + " -> " + Value;
        }
    }
}
