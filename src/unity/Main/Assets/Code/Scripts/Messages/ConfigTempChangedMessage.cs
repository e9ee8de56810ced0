/*
 * Bus message carrying a config key and its new value, both as strings, together with the sender.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class ConfigTempChangedMessage : MessageBase
    {
        public readonly string Key;
        public readonly string NewValue;

        public ConfigTempChangedMessage(object sender, string key, string newValue) : base(sender)
        {
            this.Key = key;
            this.NewValue = newValue;
        }
    }
}
