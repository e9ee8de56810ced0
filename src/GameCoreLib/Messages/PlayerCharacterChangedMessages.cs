/*
 * Message carrying the previous and the new player character as IContextReciever; the constructor
 * accepts whatever it is given, null included.
 */
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.Messages
{
    public class PlayerCharacterChangedMessages : MessageBase
    {
        public PlayerCharacterChangedMessages(object sender, IContextReciever oldCharacter, IContextReciever newCharacter) : base(sender)
        {
            OldCharacter = oldCharacter;
            NewCharacter = newCharacter;
        }

        public IContextReciever OldCharacter { get; private set; }

        public IContextReciever NewCharacter { get; private set; }
    }
}
