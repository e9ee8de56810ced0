/*
 * Message sent to announce that config settings were reverted; it carries only its sender.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class ConfigRevertedMessage : MessageBase
    {
        public ConfigRevertedMessage(object sender) : base(sender) { }
    }
}
