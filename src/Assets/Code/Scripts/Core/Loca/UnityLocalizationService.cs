/*
 * Finds the installed languages by scanning the base language folder for subfolders that contain
 * an info.json, registers the speech, text and subtitle settings, and answers localization
 * lookups. The constructor subscribes to config changes, collects the languages (throwing if no
 * English entry exists), then registers settings whose defaults prefer the system language. When a
 * config change carries a text language key different from the current one, that language's
 * loca.csv is loaded and a TextLocalizationChangedMessage is published. Lookups try the loaded
 * table first, then the language display names, then the base service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    [InstantiateOnLoad]
    public class UnityLocalizationService : DefaultLocalizationService, ILanguageProvider
    {
        /// <summary>
        /// Key-to-text table from the current language's loca.csv; it stays empty until a config
        /// change sets a text language.
        /// </summary>
        private Dictionary<string, string> _table = new Dictionary<string, string>(); 
        /// <summary>
        /// Maps "settings_value_" plus a folder name to that language's display name, so a folder
        /// "de" adds the key "settings_value_de".
        /// </summary>
        private Dictionary<string, string> _langTable = new Dictionary<string, string>();
        private IConfig _config;
        /// <summary>
        /// Starts null, so the first config change with a non-null text setting always loads a
        /// table.
        /// </summary>
        private string _currentLanguageKey;
        private List<LanguageInfo> _languages;
        private LanguageInfo _defaultLanguage;

        public UnityLocalizationService(IMessageBus bus, IJobSystem jobs, AssetPool pool, IConfig config) : base(bus, jobs,pool)
        {
            _config = config;
            bus.Subscribe<ConfigChangedMessage>(OnConfigChanged);
            // Must run before the settings below are registered, because their default values read
            // _defaultLanguage and _languages.
            CollectAvailabeLanguages();

            config.RegisterSetting(new BaseConfigSetting(
                "lang_speech", 
                DefaultSpeechLanguage,
                () => AvailableSpeechLanguages), SettingsCategory.Game, 1);

            config.RegisterSetting(new BaseConfigSetting(
                "lang_text",
                DefaultTextLanguage,
                () => AvailableTextLanguages), SettingsCategory.Game, 2);

            config.RegisterSetting(new BoolConfigSetting("lang_subtitles", true), SettingsCategory.Game, 3);
        }

        private void CollectAvailabeLanguages()
        {
            _languages = new List<LanguageInfo>();
            var mainDir = new DirectoryInfo(PathUtil.GetBaseLangPath());

            var dirs = mainDir.GetDirectories();
            foreach (var dir in dirs)
            {
                var infoFile = Path.Combine(dir.FullName, "info.json");
                // Folders without info.json, and files whose JSON fails to parse, are skipped
                // silently.
                if (File.Exists(infoFile))
                {
                    try
                    {
                        var info = JsonUtility.FromJson<LanguageInfo>(File.ReadAllText(infoFile));
                        if (info != null)
                        {
                            // ShortName is taken from the folder name and overrides any value in
                            // the JSON. It is the value offered by the settings and the key passed
                            // to PathUtil.GetLangPath.
                            info.ShortName = dir.Name;
                            _langTable["settings_value_" + info.ShortName] = info.Name;
                            _languages.Add(info);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The first English entry becomes the fallback language. If several folders declare
            // English, directory enumeration order decides.
            _defaultLanguage = _languages.FirstOrDefault(l => l.SystemLanguage == SystemLanguage.English);

            if (_defaultLanguage == null)
            {
                Logger.Log("FATAL ERROR: DEFAULT LANGUAGE IS MISSING!");
                throw new Exception("default language is missing");
            }
        }

        public string DefaultTextLanguage
        {
            get
            {
                var sys = GetSystemLanguage();
                // Falls back to the default when no installed language matches the system
                // language.
                return sys == null ? _defaultLanguage.ShortName : sys.ShortName;
            }
        }

        public IEnumerable<string> AvailableTextLanguages 
        { 
            get
            {
                return _languages.Select(l => l.ShortName);
            }
        }

        public string DefaultSpeechLanguage
        {
            get
            {
                var sys = GetSystemLanguage();
                // Speech also requires the matching language to have Speech set; for example, a
                // German system language whose entry has Speech false yields the English default.
                return sys != null && sys.Speech ? sys.ShortName : _defaultLanguage.ShortName;
            }
        }

        public IEnumerable<string> AvailableSpeechLanguages 
        { 
            get
            {
                return _languages.Where(l => l.Speech).Select(l => l.ShortName);
            }
        }

        private LanguageInfo GetSystemLanguage()
        {
            return _languages.FirstOrDefault(l => l.SystemLanguage == GameRoot.SystemLanguage);
        }

        private void OnConfigChanged(ConfigChangedMessage msg)
        {
            // Every config change runs this, but the table is reloaded and the message sent only
            // when the text language actually changes.
            var key = _config.GetSetting<BaseConfigSetting>("lang_text").Value;
            if (key != _currentLanguageKey)
            {
                _currentLanguageKey = key;
                ParseLoca();
                _bus.Publish(new TextLocalizationChangedMessage(this, _currentLanguageKey));
            }
        }

        private void ParseLoca()
        {
            var path = PathUtil.Combine(PathUtil.GetLangPath(_currentLanguageKey), "loca.csv");
            // Replaces the whole table, so keys from the previous language do not linger.
            _table = LocaUtil.GetTable(path);
        }

        public override bool HasKey(string locaKey)
        {
            if (_table.ContainsKey(locaKey))
            {
                return true;
            }
            return base.HasKey(locaKey);
        }

        public override string LocalizeString(string locaKey, string @default = null)
        {
            string text;
            if (_table.TryGetValue(locaKey, out text))
            {
                return text;
            }

            // Display names answer only keys that the loaded CSV lacks.
            if (_langTable.TryGetValue(locaKey, out text))
            {
                return text;
            }

            return base.LocalizeString(locaKey, @default);
        }

        private class LanguageInfo
        {
            /// <summary>
            /// JsonUtility fills these public fields by their exact names from info.json.
            /// </summary>
            public SystemLanguage SystemLanguage;
            public string Name;
            public string ShortName;
            public bool Speech;
        }
    }
}
