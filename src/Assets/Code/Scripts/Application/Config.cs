/*
 * Holds settings in two pools: registered settings with a menu category and order, and loose
 * values set or loaded by key without a registered setting, which a later RegisterSetting of that
 * key takes over. Initialize loads the stored entry on the main thread and announces every
 * registered setting. Apply applies the changed settings, writes them and publishes a
 * ConfigChangedMessage. Writes are asynchronous and do not overlap: a request during a write is
 * deferred until its callback. The menu's Save state is closed only once no write is running.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.PlatformToolkit.Storage;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    // Keeps the settings the services register and the plain values the menus store (unlocked chapters,
    // solved puzzles) in one storage entry "config.cfg": <config><setting key="gamma">0.5</setting>...</config>
    public class Config : IConfig, IInitializable
    {
        /// <summary>
        /// The entry is created under this name with STORAGE_EXTENSION; Load prefers an entry of
        /// this name but accepts any entry with the extension.
        /// </summary>
        public const string STORAGE_NAME = "config";
        public const string STORAGE_EXTENSION = "cfg";

        private const string ROOT_NODE = "config";
        private const string SETTING_NODE = "setting";
        private const string KEY_ATTRIBUTE = "key";

        private readonly IMessageBus _bus;
        private readonly IJobSystem _jobs;
        private readonly object _lock = new object();
        private readonly List<RegisteredSetting> _registered = new List<RegisteredSetting>();
        /// <summary>
        /// Loose values by key, for keys with no registered setting; a key is in at most one pool,
        /// since registering moves it out of here and loose values are only created when no
        /// registered setting matches.
        /// </summary>
        private readonly Dictionary<string, BaseConfigSetting> _values = new Dictionary<string, BaseConfigSetting>();

        /// <summary>
        /// The entry last loaded or created; null makes the next Write create a new entry instead
        /// of overriding one.
        /// </summary>
        private StorageEntry _entry;
        /// <summary>
        /// True while a storage call is in flight; _writePending records that another Write was
        /// asked for meanwhile, so any number of such requests collapse into one extra write.
        /// </summary>
        private bool _writing;
        private bool _writePending;
        /// <summary>
        /// True from starting the menu's Save transition until SavingFinished is sent, so neither
        /// is started twice for one save.
        /// </summary>
        private bool _savingShown;

        private class RegisteredSetting
        {
            public AbstractConfigSetting Setting;
            public SettingsCategory Category;
            public int Order;
        }

        public Config(IMessageBus bus, IJobSystem jobs)
        {
            _bus = bus;
            _jobs = jobs;
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Waits for the platform manager only when it is an IInitializable; with none registered,
        /// or one that is not initializable, initialization may start at once.
        /// </summary>
        public bool MayInitialize
        {
            get
            {
                var platform = ServiceLocator.GetService<IPlatformManager>() as IInitializable;
                return platform == null || platform.IsInitialized;
            }
        }

        public void Initialize()
        {
            // WaitOne blocks the caller until the main-thread job has loaded and published, so
            // IsInitialized turns true only after both.
            _jobs.RunInMainThread(() =>
            {
                Load();
                PublishAllSettings();
            }).WaitOne();

            IsInitialized = true;
        }

        public AbstractConfigSetting RegisterSetting(AbstractConfigSetting setting, SettingsCategory category, int order)
        {
            lock (_lock)
            {
                // A second registration of a key keeps the first setting and returns it, so
                // callers should keep the returned object rather than the one they passed in.
                var registered = FindRegistered(setting.Key);
                if (registered != null)
                {
                    Debug.LogWarning("[Config] setting '" + setting.Key + "' is already registered");
                    return registered.Setting;
                }

                _registered.Add(new RegisteredSetting { Setting = setting, Category = category, Order = order });

                // a value that was loaded or set before its setting was registered
                BaseConfigSetting value;
                // A loose value for this key is moved into the new setting: its persisted text is
                // replayed through Read, with the same range check as a load, and a value changed
                // but not yet applied is then set on the setting.
                if (_values.TryGetValue(setting.Key, out value))
                {
                    _values.Remove(setting.Key);
                    if (value.PersistentValue != null)
                    {
                        // Wraps the text in a bare setting node so the setting's own Deserialize
                        // parses it as it would a node from the stored file.
                        var node = new XmlHelper(SETTING_NODE);
                        node.SetValue(value.PersistentValue);
                        Read(setting, node);
                    }
                    if (value.WasChanged)
                    {
                        setting.Value = value.Value;
                    }
                }

                return setting;
            }
        }

        public bool HasSetting(string key)
        {
            lock (_lock)
            {
                return FindRegistered(key) != null;
            }
        }

        public AbstractConfigSetting GetSetting(string key)
        {
            lock (_lock)
            {
                var registered = FindRegistered(key);
                return registered != null ? registered.Setting : null;
            }
        }

        public T GetSetting<T>(string key) where T : AbstractConfigSetting
        {
            return GetSetting(key) as T;
        }

        public IEnumerable<AbstractConfigSetting> GetRegisteredSettingsByCategory(SettingsCategory category)
        {
            lock (_lock)
            {
                return _registered
                    .Where(r => r.Category == category)
                    .OrderBy(r => r.Order)
                    .Select(r => r.Setting)
                    .ToList();
            }
        }

        public bool HasValue(string key)
        {
            var setting = Find(key);
            return setting != null && !string.IsNullOrEmpty(setting.Value);
        }

        public string GetValue(string key)
        {
            var setting = Find(key);
            return setting != null ? setting.Value : null;
        }

        /// <summary>
        /// Null or empty keys are ignored. An unknown key creates a loose value, which Apply treats
        /// like the registered settings and which a later registration of that key takes over.
        /// </summary>
        public void SetValue(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            AbstractConfigSetting setting;
            lock (_lock)
            {
                setting = Find(key) ?? GetOrCreateValue(key);
            }
            setting.Value = value;
        }

        // force: writes and announces the settings even when none has changed;
        // silent: saves without taking the menu through its "Save" state
        public void Apply(bool force = false, bool silent = false)
        {
            // Only settings with WasChanged are applied and listed; with no changed setting and no
            // force, nothing is written or published.
            var message = new ConfigChangedMessage(this);
            foreach (var setting in GetAllSettings())
            {
                if (setting.WasChanged)
                {
                    setting.Apply();
                    message.AddChangedSetting(setting);
                }
            }

            if (!silent)
            {
                ShowSaving();
            }

            if (message.NumModifiedValues > 0 || force)
            {
                Write();
                _bus.Publish(message);
            }

            // While the write started above is still running this returns at once and OnWritten
            // closes the Save state later; when nothing was written it closes it here.
            FinishSaving();
        }

        public void Revert()
        {
            foreach (var setting in GetAllSettings())
            {
                setting.Revert();
            }

            // Loose values are reverted too, and the message is published even when nothing had
            // changed.
            _bus.Publish(new ConfigRevertedMessage(this));
        }

        public void SetToDefaults()
        {
            List<AbstractConfigSetting> settings;
            lock (_lock)
            {
                settings = _registered.Select(r => r.Setting).ToList();
            }

            foreach (var setting in settings)
            {
                // Only registered settings are reset; loose values keep theirs, and nothing is
                // applied or written until Apply.
                setting.Value = setting.DefaultValue;
            }
        }

        private static AbstractStorageModule Storage
        {
            get
            {
                var platform = ServiceLocator.GetService<IPlatformManager>();
                return platform != null ? platform.Storage : null;
            }
        }

        private RegisteredSetting FindRegistered(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            return _registered.FirstOrDefault(r => r.Setting.Key == key);
        }

        private AbstractConfigSetting Find(string key)
        {
            lock (_lock)
            {
                var registered = FindRegistered(key);
                if (registered != null)
                {
                    return registered.Setting;
                }

                BaseConfigSetting value;
                // The null check keeps a null key away from the dictionary lookup, which would
                // throw for it.
                return key != null && _values.TryGetValue(key, out value) ? value : null;
            }
        }

        private BaseConfigSetting GetOrCreateValue(string key)
        {
            BaseConfigSetting value;
            if (!_values.TryGetValue(key, out value))
            {
                // Loose values get a null default and an empty list of possible values, so
                // IsPossibleValue accepts any text for them.
                value = new BaseConfigSetting(key, null, () => Enumerable.Empty<string>());
                _values.Add(key, value);
            }
            return value;
        }

        private List<AbstractConfigSetting> GetAllSettings()
        {
            lock (_lock)
            {
                // Registered settings first, then loose values; a copied list, so callers iterate
                // and call into settings outside the lock.
                return _registered.Select(r => r.Setting).Concat(_values.Values.Cast<AbstractConfigSetting>()).ToList();
            }
        }

        private void Load()
        {
            var storage = Storage;
            if (storage == null)
            {
                Debug.LogWarning("[Config] no platform storage, the settings keep their defaults");
                return;
            }

            // Among entries with the cfg extension, one named config wins, else the most recently
            // modified; e.g. an older "config" and a newer "backup" yield "config".
            _entry = storage.Entries
                .Where(e => e.Extension == STORAGE_EXTENSION)
                .OrderByDescending(e => e.FileName == STORAGE_NAME)
                .ThenByDescending(e => e.LastModification)
                .FirstOrDefault();

            if (_entry == null)
            {
                return;
            }

            if (_entry.Status == StorageEntry.EntryStatus.Corrupt || _entry.Data == null)
            {
                Debug.LogWarning("[Config] the stored settings are corrupt, the settings keep their defaults");
                return;
            }

            XmlHelper document;
            try
            {
                document = new XmlHelper(new MemoryStream(_entry.Data));
            }
            catch (XmlException e)
            {
                Debug.LogWarning("[Config] the stored settings can't be read, the settings keep their defaults: " + e.Message);
                return;
            }

            // Nodes without a key are skipped; keys with no registered setting become loose values
            // until a setting of that key registers.
            lock (_lock)
            {
                foreach (var node in document.GetChildNodesOnly(SETTING_NODE))
                {
                    var key = node.GetAttribute(KEY_ATTRIBUTE, null);
                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }

                    var registered = FindRegistered(key);
                    Read(registered != null ? registered.Setting : GetOrCreateValue(key), node);
                }
            }
        }

        /// <summary>
        /// Applies the stored text so it becomes the persisted value, then resets to the default,
        /// also applied, when the result is not among PossibleValues.
        /// </summary>
        private static void Read(AbstractConfigSetting setting, XmlHelper node)
        {
            setting.Deserialize(node);

            // a stored text the setting doesn't take leaves the value it had
            if (setting.WasChanged)
            {
                setting.Apply();
            }

            if (!IsPossibleValue(setting))
            {
                setting.Value = setting.DefaultValue;
                setting.Apply();
            }
        }

        private static bool IsPossibleValue(AbstractConfigSetting setting)
        {
            // A null or empty list allows any value. The check compares exact strings, so "0.50"
            // is rejected when the list holds "0.5".
            var possibleValues = setting.PossibleValues;
            if (possibleValues == null)
            {
                return true;
            }

            var values = possibleValues.ToList();
            return values.Count == 0 || values.Contains(setting.Value);
        }

        private void PublishAllSettings()
        {
            // Every registered setting is announced, changed or not, so listeners get their start
            // values; loose values are left out.
            var message = new ConfigChangedMessage(this);
            lock (_lock)
            {
                foreach (var registered in _registered)
                {
                    message.AddChangedSetting(registered.Setting);
                }
            }

            _bus.Publish(message);
        }

        private byte[] Serialize()
        {
            var document = new XmlHelper(ROOT_NODE);
            foreach (var setting in GetAllSettings())
            {
                // Settings that should not be written get no node, so a later Load finds nothing
                // stored for them.
                if (!setting.ShouldWrite)
                {
                    continue;
                }

                var node = document.CreateChildNode(SETTING_NODE);
                node.SetAttribute(KEY_ATTRIBUTE, setting.Key);
                setting.Serialize(node);
            }

            // Closing a MemoryStream keeps its buffer, so ToArray still returns the written bytes.
            var stream = new MemoryStream();
            document.Document.Save(stream);
            stream.Close();

            return stream.ToArray();
        }

        private void Write()
        {
            var storage = Storage;
            if (storage == null)
            {
                Debug.LogWarning("[Config] no platform storage, the settings are not kept");
                return;
            }

            // Only a flag is set here; OnWritten calls Write again, which serializes afresh, so
            // the deferred write carries the newest values.
            if (_writing)
            {
                _writePending = true;
                return;
            }

            _writing = true;
            var data = Serialize();

            if (_entry == null)
            {
                storage.Create(STORAGE_NAME, STORAGE_EXTENSION, data, (entry, result) =>
                {
                    if (result == AbstractStorageModule.CreateResult.OK)
                    {
                        _entry = entry;
                    }
                    else
                    {
                        Debug.LogError("[Config] the settings could not be saved: " + result);
                    }
                    OnWritten();
                });
            }
            else
            {
                storage.Override(STORAGE_NAME, _entry, data, (entry, result) =>
                {
                    // OnWritten then sees the pending flag and runs Write again with no entry,
                    // which goes through Create.
                    if (result == AbstractStorageModule.OverrideResult.NotFound)
                    {
                        // the entry is gone: written anew
                        _entry = null;
                        _writePending = true;
                    }
                    else if (result != AbstractStorageModule.OverrideResult.OK)
                    {
                        Debug.LogError("[Config] the settings could not be saved: " + result);
                    }
                    OnWritten();
                });
            }
        }

        /// <summary>
        /// _writing is cleared before the pending check so the chained Write can start;
        /// FinishSaving then returns early while it runs, so SavingFinished waits for the last
        /// write.
        /// </summary>
        private void OnWritten()
        {
            _writing = false;
            if (_writePending)
            {
                _writePending = false;
                Write();
            }

            FinishSaving();
        }

        /// <summary>
        /// A menu without a Save transition leaves _savingShown false, so FinishSaving later sends
        /// no SavingFinished.
        /// </summary>
        private void ShowSaving()
        {
            var menu = ServiceLocator.GetService<IMenuStateMachine>();
            if (menu != null && !_savingShown && menu.HasTransition("Save"))
            {
                _savingShown = true;
                menu.StartTransition("Save");
            }
        }

        private void FinishSaving()
        {
            if (!_savingShown || _writing)
            {
                return;
            }

            _savingShown = false;
            var menu = ServiceLocator.GetService<IMenuStateMachine>();
            if (menu != null)
            {
                menu.StartTransition("SavingFinished");
            }
        }
    }
}
