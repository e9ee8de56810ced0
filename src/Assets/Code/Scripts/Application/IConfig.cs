/*
 * Contract for a settings store: registering settings with category and order, looking them up by
 * key or category, reading and setting string values by key, and applying, reverting or resetting
 * settings to defaults.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface IConfig
    {
        AbstractConfigSetting RegisterSetting(AbstractConfigSetting setting, SettingsCategory category, int order);

        bool HasSetting(string key);

        AbstractConfigSetting GetSetting(string key);

        T GetSetting<T>(string key) where T : AbstractConfigSetting;

        IEnumerable<AbstractConfigSetting> GetRegisteredSettingsByCategory(SettingsCategory category);

        bool HasValue(string key);

        string GetValue(string key);

        void SetValue(string key, string value);

        void Apply(bool force = false, bool silent = false);

        void Revert();

        void SetToDefaults();
    }
}
