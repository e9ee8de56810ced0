/*
 * Bus message carrying the newly selected InputType. The previous type is not included, so
 * receivers must track it themselves.
 */
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class InputTypeChangedMessage : MessageBase
    {
        public readonly InputType InputType;

        public InputTypeChangedMessage(object sender, InputType newType) : base(sender)
        {
			this.InputType = newType;
        }
    }
}
