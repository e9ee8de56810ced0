/*
 * A message with no data besides its sender: the companions changed.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents
{
    public class CompanionsChangedMessage : MessageBase
    {
        public CompanionsChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
