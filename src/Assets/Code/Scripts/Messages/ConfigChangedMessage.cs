/*
 * Message carrying the config settings that changed together. Senders add each changed setting,
 * and receivers test for or fetch a setting by key. Duplicate settings are not removed, so
 * NumModifiedValues counts every added entry.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class ConfigChangedMessage : MessageBase
    {
        public ConfigChangedMessage(object sender) : base (sender) { }

        public int NumModifiedValues { get { return _modifiedSettings.Count; } } 

        readonly List<AbstractConfigSetting> _modifiedSettings = new List<AbstractConfigSetting>();

        public void AddChangedSetting(AbstractConfigSetting setting)
        {
            _modifiedSettings.Add(setting);
        }

        /// <summary>
        /// Linear search by key across the changed settings.
        /// </summary>
        public bool IsValueChanged(string key)
        {
            return _modifiedSettings.Any(setting => setting.Key == key);
        }

        /// <summary>
        /// Returns the first setting with that key, or null when none was added.
        /// </summary>
        public AbstractConfigSetting GetChangedSetting(string key)
        {
            return _modifiedSettings.FirstOrDefault(setting => setting.Key == key);
        }
    }
}
