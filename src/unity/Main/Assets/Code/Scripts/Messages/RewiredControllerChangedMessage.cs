/*
 * Bus message carrying both the previous and the new Rewired Controller, so receivers can switch
 * from one to the other in a single handler.
 */
using GalsaNia.GameCoreLib.Messages;
using Rewired;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class RewiredControllerChangedMessage : MessageBase
    {
        public readonly Controller OldController;
        public readonly Controller NewController;

        public RewiredControllerChangedMessage(object sender, Controller oldController, Controller newController) : base(sender)
        {
            this.OldController = oldController;
            this.NewController = newController;
        }
    }
}
