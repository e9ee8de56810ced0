/*
 * Contract giving a default language and the available languages, separately for text and for
 * speech.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface ILanguageProvider
    {
        string DefaultTextLanguage { get; }

        IEnumerable<string> AvailableTextLanguages { get; }

        string DefaultSpeechLanguage { get; }

        IEnumerable<string> AvailableSpeechLanguages { get; }
    }
}
