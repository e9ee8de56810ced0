/*
 * A message carrying its sender and the new language key; the key is set once in the constructor
 * and is readonly afterwards.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class TextLocalizationChangedMessage : MessageBase
    {
        public readonly string LanguageKey;

        public TextLocalizationChangedMessage(object sender, string languageKey) : base(sender)
        {
            this.LanguageKey = languageKey;
        }
    }
}
