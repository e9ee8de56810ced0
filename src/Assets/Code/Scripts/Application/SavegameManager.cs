/*
 * Keeps an in-memory list of savegame items in step with the platform storage, taking only entries
 * with the two savegame extensions, and holds a cache of screenshot textures keyed by storage file
 * name. Initialize must run first: it hooks the storage events, the platform data message and the
 * per-frame update through which every later change arrives. Manual saves and overwrites serialize
 * an item to XML bytes and pass them to storage Create or Override, with "Save" and
 * "SavingFinished" menu transitions around non-autosaves. Autosaves are driven by a countdown in
 * Update that only sets a pending flag; a later frame performs the save, and a second flag blocks
 * further autosaves until the storage callback returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.PlatformToolkit.PlatformManagers;
using GalsaNia.PlatformToolkit.Storage;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public class SavegameManager : ISavegameManager, IInitializable
    {

        /// <summary>
        /// Both extensions select which storage entries become items, and SaveItem picks one of
        /// them from IsAutosave when writing.
        /// </summary>
        public const string AUTOSAVE_EXTENSION = "ksa";
        public const string SAVEGAME_EXTENSION = "ksg";

        /// <summary>
        /// Start value of the countdown; Update subtracts its delta each frame while a game runs,
        /// and InternalAutosave resets it.
        /// </summary>
        public const float AUTOSAVE_INTERVALL = 300f;

        /// <summary>
        /// Once this many autosaves exist, InternalAutosave overwrites the oldest one instead of
        /// creating another.
        /// </summary>
        public const int MAX_AUTOSAVES = 2;

        private Notification _corruptionNotification;

        private readonly IPlatformManager _platformManager;
        private readonly IMessageBus _messageBus;
        private readonly IGameControl _gameControl;
        private readonly ILocalizationService _localizationService;
        private readonly IUpdateProvider _updateProvider;
        private readonly IMenuStateMachine _menuStateMachine;
        /// <summary>
        /// Holds manual saves and autosaves together, matched by StorageEntry.FileName; items enter
        /// it only through RefreshSavegames and StorageOnStorageEntyAdded.
        /// </summary>
        private readonly List<SavegameItem> _items = new List<SavegameItem>();
        private float _autosaveTimer = AUTOSAVE_INTERVALL;

        /// <summary>
        /// One texture per storage file name; DeleteTexture must be used to drop an entry so the
        /// Unity object is destroyed too.
        /// </summary>
        private Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();

        public SavegameManager(
            IPlatformManager platformManager,
            IMessageBus messageBus,
            IGameControl gameControl,
            ILocalizationService localizationService,
            IUpdateProvider updateProvider,
            IMenuStateMachine menuStateMachine)
        {
            _platformManager = platformManager;
            _messageBus = messageBus;
            _gameControl = gameControl;
            _localizationService = localizationService;
            _updateProvider = updateProvider;
            _menuStateMachine = menuStateMachine;
        }

        /// <summary>
        /// Returns the live list, autosaves included, in insertion order.
        /// </summary>
        public IEnumerable<SavegameItem> Entries
        {
            get { return _items; }
        }

        /// <summary>
        /// Re-evaluated on every enumeration, newest first, so InternalAutosave can take the oldest
        /// with LastOrDefault.
        /// </summary>
        public IEnumerable<SavegameItem> Autosaves
        {
            get
            {
                return
                    from item in _items
                    where item.IsAutosave
                    orderby item.LastModification descending
                    select item;
            }
        }

        /// <summary>
        /// AutosavePending is set by CreateAutosave and cleared only when InternalAutosave actually
        /// starts a save; AutosaveInProgress lasts until the storage callback.
        /// </summary>
        public bool AutosavePending { get; private set; }
        public bool AutosaveInProgress { get; private set; }

        public float TimeUntilAutosave
        {
            get { return _autosaveTimer; }
        }

        public bool IsInitialized { get; private set; }

        public bool MayInitialize
        {
            get { return true; }
        }

        public bool HasCorruptedSavegames { get; private set; }

        /// <summary>
        /// Without this call no storage events reach the list and Update never runs, so autosaves
        /// stay pending forever.
        /// </summary>
        public void Initialize()
        {
            _platformManager.Storage.StorageEntyAdded += StorageOnStorageEntyAdded;
            _platformManager.Storage.StorageChanged += StorageOnStorageChanged;

            _messageBus.Subscribe<PlatformToolkitDataUpdatedMessage>(OnPlatformToolkitDataUpdated);

            _updateProvider.RegisterUpdate(Update);

            IsInitialized = true;
        }

        private void OnPlatformToolkitDataUpdated(PlatformToolkitDataUpdatedMessage msg)
        {
            RefreshSavegames();
        }

        /// <summary>
        /// Rebuilds the list as a diff against storage: for items A,B and storage entries B,C, A is
        /// removed with its texture and C is added. Corrupt entries count as absent, so an item
        /// whose entry turns corrupt is dropped, yet HasCorruptedSavegames is not set here.
        /// </summary>
        private void RefreshSavegames()
        {
            Debug.Log("[Savegames] Refresh Savegames");
            var valid =  _platformManager.Storage.Entries.Where(
                entry => 
                    (entry.Extension == SAVEGAME_EXTENSION || 
                    entry.Extension == AUTOSAVE_EXTENSION) 
                    && entry.Status != StorageEntry.EntryStatus.Corrupt);

            var add =
                from i in valid
                where !_items.Any(e => e.StorageEntry.FileName == i.FileName)
                select i;

            var remove =
                from e in _items
                where !valid.Any(i => e.StorageEntry.FileName == i.FileName)
                select e;

            // The remove query enumerates _items, so it is copied to an array first; removing
            // while it is being enumerated would throw InvalidOperationException.
            var removeArr = remove.ToArray();
            foreach (var  e in removeArr)
            {
                Debug.Log("remove: " + e.StorageEntry.FileName);
                DeleteTexture(e);
                _items.Remove(e);
            }

            // Evaluated after the removals; removed items were not in the valid set, so the result
            // is the same.
            var addArr = add.ToArray();
            foreach (var i in addArr)
            {
                Debug.Log("add: " + i.FileName);
                var savegame = SavegameItem.FromStorageEntry(i);
                EnsureTexture(savegame);
                _items.Add(savegame);
            }
            
            // Published even when nothing was added or removed.
            _messageBus.Publish(new SavegamesChangedMessage(this));
        }

        /// <summary>
        /// While a save is in flight nothing happens, not even the countdown. A pending autosave is
        /// retried every frame until MayAutosave allows it, and the timer only runs while a game is
        /// running.
        /// </summary>
        private void Update(float dT)
        {
            if (AutosaveInProgress)
            {
                return;
            }

            if (AutosavePending)
            {
                InternalAutosave();
            }
            else
            {
                if (!_gameControl.IsGameRunning)
                {
                    return;
                }

                _autosaveTimer -= dT;
                if (_autosaveTimer <= 0f)
                {
                    CreateAutosave();
                }
            }
        }

        /// <summary>
        /// A new item has no StorageEntry, so SaveItem goes the Create path; the default name is
        /// localized from "savegame_" plus the asset id of the "chapter" context.
        /// </summary>
        public void CreateSavegame(string name = null)
        {
            if (!_gameControl.MaySave)
            {
                return;
            }

            if (name == null)
            {
                name = _localizationService.LocalizeString("savegame_" + AssetComponentUtility.GetAssetId(_gameControl.GetContext("chapter") as IAssetComponent));
            }

            var item = new SavegameItem { Name = name };
            SaveItem(item);
        }

        /// <summary>
        /// Only marks the request; the save starts on a later Update, subject to MayAutosave.
        /// </summary>
        public void CreateAutosave()
        {
            AutosavePending = true;
        }

        public void OverwriteSavegame(SavegameItem item)
        {
            if (!_gameControl.MaySave)
            {
                return;
            }

            // The item's name is replaced by the chapter-based name; its existing StorageEntry
            // makes SaveItem overwrite rather than create.
            item.Name = _localizationService.LocalizeString("savegame_" + AssetComponentUtility.GetAssetId(_gameControl.GetContext("chapter") as IAssetComponent));

            SaveItem(item);
        }

        public void DeleteSavegame(SavegameItem item)
        {
            // Items never written to storage have nothing to delete.
            if (item.StorageEntry == null)
            {
                return;
            }

            _platformManager.Storage.Delete(item.StorageEntry, (storageEntry, result) =>
            {
                Debug.Log("Savegame deletion result: " + result);

                // On failure the item and its texture stay, but the change message is still
                // published.
                if (result == AbstractStorageModule.DeleteResult.OK)
                {
                    DeleteTexture(item);
                    _items.Remove(item);
                }

                _messageBus.Publish(new SavegamesChangedMessage(this));
            });
        }

        private void SaveItem(SavegameItem item)
        {
            // The item captures the current game state before it is serialized.
            item.FillWithCurrentState();

            var xmlHelper = item.ToXml();
            var stream = new MemoryStream();
            xmlHelper.Document.Save(stream);
            // MemoryStream.ToArray still returns the data after Close.
            stream.Close();

            var bytes = stream.ToArray();

            var extension = item.IsAutosave ? AUTOSAVE_EXTENSION : SAVEGAME_EXTENSION;

            // Create path: the item is not added to _items here, and StorageEntry is assigned from
            // the callback whatever the result.
            if (item.StorageEntry == null)
            {
                if (!item.IsAutosave)
                {
                    _menuStateMachine.StartTransition("Save");
                }

                _platformManager.Storage.Create(item.Name, extension, bytes, (storageEntry, result) =>
                {
                    Debug.Log("Savegame result: " + result);

                    item.StorageEntry = storageEntry;
                    EnsureTexture(item);

                    // A failed autosave create only clears the flag; the next one waits for the
                    // countdown.
                    if (item.IsAutosave)
                    {
                        AutosaveInProgress = false;
                    }
                    else
                    {
                        _menuStateMachine.StartTransition("SavingFinished");
                        if (result != AbstractStorageModule.CreateResult.OK)
                        {
                            ShowErrorNotification(26, "loc_savegame_save_error", "The game could not be saved");
                        }
                    }
                });
            }
            else
            {
                if (!item.IsAutosave)
                {
                    _menuStateMachine.StartTransition("Save");
                }

                // Override path: the existing storage entry is rewritten with the new name and
                // bytes.
                _platformManager.Storage.Override(item.Name, item.StorageEntry, bytes, (storageEntry, result) =>
                {
                    Debug.Log("Savegame overwrite result: " + result);

                    if (result == AbstractStorageModule.OverrideResult.OK)
                    {
                        // Passing true destroys the old screenshot texture so the new screenshot
                        // replaces it.
                        EnsureTexture(item, true);
                        _messageBus.Publish(new SavegameDataChangedMessage(this, item));
                        _messageBus.Publish(new SavegamesChangedMessage(this));

                        if (item.IsAutosave)
                        {
                            AutosaveInProgress = false;
                        }
                        else
                        {
                            _menuStateMachine.StartTransition("SavingFinished");
                        }
                    }
                    else
                    {
                        // A failed autosave overwrite drops the item and retries at once: with two
                        // autosaves, the oldest fails, one remains, which is below MAX_AUTOSAVES,
                        // so a fresh autosave is created. The flag is cleared first because
                        // InternalAutosave returns early while it is set.
                        if (item.IsAutosave)
                        {
                            _items.Remove(item);
                            AutosaveInProgress = false;
                            InternalAutosave();
                        }
                        else
                        {
                            _menuStateMachine.StartTransition("SavingFinished");
                            ShowErrorNotification(26, "loc_savegame_save_error", "The game could not be saved");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Sorts a copy by LastModification descending and returns the first item, or null when
        /// there are no items.
        /// </summary>
        public SavegameItem GetNewestSavegame()
        {
            var tempList = new List<SavegameItem>(Entries);
            tempList.AddRange(Autosaves);

            if (tempList.Count == 0)
            {
                return null;
            }

            tempList.Sort((a, b) => b.LastModification.CompareTo(a.LastModification));

            return tempList[0];
        }

        private void StorageOnStorageEntyAdded(StorageEntry storageEntry)
        {
            // Entries with other extensions belong to other systems.
            if(storageEntry.Extension != AUTOSAVE_EXTENSION && storageEntry.Extension != SAVEGAME_EXTENSION) {
                return; 
            }

            // An entry already known by file name, for example one already picked up by
            // RefreshSavegames, is ignored.
            if (_items.Any(i => i.StorageEntry.FileName == storageEntry.FileName))
            {
                Debug.Log("StorageEntry added, duplicat: " + storageEntry.FileName);
                return;
            }

            Debug.Log("StorageEntry added");
            if (storageEntry.Status == StorageEntry.EntryStatus.Corrupt)
            {
                Debug.Log("its broken!");
                // The error is shown only for the first corrupt entry; the flag is never reset,
                // and corrupt entries get no item and no change message.
                if (!HasCorruptedSavegames)
                {
                    ShowErrorNotification(25, "not_savegame_broken", "One or more of your savegames are corrupted and could not be loaded.");
                }
                HasCorruptedSavegames = true;
            }
            else
            {
                var savegameItem = SavegameItem.FromStorageEntry(storageEntry);
                EnsureTexture(savegameItem);
                _items.Add(savegameItem);

                _messageBus.Publish(new SavegamesChangedMessage(this));    
            }
        }

        private bool OnOkayHandle(InputAction action, InputState state, bool handled)
        {
            // Reacts only to a key-down event not yet handled, plays a click and removes the
            // stored corruption notification.
            if (state == InputState.Down && !handled)
            {
                ServiceLocator.GetService<ISoundManager>().PlayUISound(UISoundType.ClickDefault);
                ServiceLocator.GetService<INotificationManager>().RemoveNotification(_corruptionNotification);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Only tells listeners to re-read; the list itself is not refreshed here.
        /// </summary>
        private void StorageOnStorageChanged(object sender, EventArgs eventArgs)
        {
            Debug.Log("Storage changed");
            _messageBus.Publish(new SavegamesChangedMessage(this));
        }

        private void InternalAutosave()
        {
            // Leaves AutosavePending set when refused, so Update tries again next frame.
            if (!_gameControl.MayAutosave ||
                AutosaveInProgress)
            {
                return;
            }

            SavegameItem item = null;
            // With autosaves at 10:00 and 10:05, the newest-first order puts 10:00 last, so it is
            // the one overwritten.
            if (Autosaves.Count() >= MAX_AUTOSAVES)
            {
                Debug.Log("Overwrite existing Autosave");
                item = Autosaves.LastOrDefault();
                item.Name = _localizationService.LocalizeString("autosave");
            }

            if (item == null)
            {
                Debug.Log("Creat new Autosave");
                var name = _localizationService.LocalizeString("autosave");
                item = new SavegameItem { Name = name, IsAutosave = true };
            }

            // The flags change before SaveItem so that Update skips every frame until the storage
            // callback clears AutosaveInProgress.
            AutosavePending = false;
            AutosaveInProgress = true;

            // Restarting the countdown here means a manual autosave request also postpones the
            // next timed one.
            _autosaveTimer = AUTOSAVE_INTERVALL;

            SaveItem(item);
        }

        public bool CanCreateNewSavegame
        {
            get
            {
                // On Xbox One the list, autosaves included, is capped at 20 entries; elsewhere
                // storage decides alone.
                if (UnityEngine.Application.platform == RuntimePlatform.XboxOne && _items.Count >= 20)
                {
                    return false;
                }
                return _platformManager.Storage.CanCreateNewItem;
            }
        }

        private void ShowErrorNotification(int priority,string locaKey, string @default)
        {
            var notificationManager = ServiceLocator.GetService<INotificationManager>();

            List<NotificationResult> resultList = new List<NotificationResult>();

            // The OK handler captures this notification to remove it, so the notification is built
            // before the result that closes it.
            var notification = new Notification(priority, resultList, locaKey,@default, string.Empty);

            resultList.Add(new NotificationResult(InputAction.UISubmit, "loc_okay", "Ok",
                (action, state, handled) =>
                {
                    // Consumes only a key-down event not already handled by something else.
                    if (state == InputState.Down && !handled)
                    {
                        notificationManager.RemoveNotification(notification);
                        return true;
                    }
                    return false;
                }));


            notificationManager.AddNotification(notification);
        }

        /// <summary>
        /// Items without storage entry, file name or screenshot get no texture. Otherwise the
        /// cached texture for the file name is reused, unless overwrite forces a rebuild from the
        /// current screenshot.
        /// </summary>
        private void EnsureTexture(SavegameItem entry, bool overwrite = false)
        {
            if (entry == null)
            {
                return;
            }

            if (entry.StorageEntry == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(entry.StorageEntry.FileName))
            {
                return;
            }

            if (entry.Screenshot == null)
            {
                return;
            }

            var key = entry.StorageEntry.FileName;

            if (overwrite && _textures.ContainsKey(key))
            {
                DeleteTexture(entry);
            }

            if (!_textures.ContainsKey(key))
            {
                _textures[key] = ScreenshotUtil.CreateTexture(entry.Screenshot, key);
            }
            
            entry.ScreenshotTexture = _textures[key];
        }

        /// <summary>
        /// Does nothing when no texture is cached; expects a non-null StorageEntry.
        /// </summary>
        private void DeleteTexture(SavegameItem entry)
        {
            var key = entry.StorageEntry.FileName;
            if (_textures.ContainsKey(key))
            {
                UnityEngine.Object.Destroy(_textures[key]);
                _textures.Remove(key);
            }
        }
    }
}
