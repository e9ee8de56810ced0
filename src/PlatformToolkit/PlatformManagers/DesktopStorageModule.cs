/*
 * Keeps saved data as files in one directory, one file per entry, named from the entry's file name
 * and extension. The constructor loads the files already present. Create, Override and Delete only
 * queue work, which runs in the next Update call, so their callbacks and the added or changed
 * events fire from Update. Each write goes to a temporary file that then takes the target's place.
 * Sizes are checked against the configured maximum, and free disk space stands in for a quota,
 * less room held back for essential extensions. The entry list and the pending queue share one
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.PlatformToolkit.Notifications;
using GalsaNia.PlatformToolkit.Storage;

namespace GalsaNia.PlatformToolkit.PlatformManagers
{
    public class DesktopStorageModule : AbstractStorageModule
    {
        /// <summary>
        /// Files with this extension are write leftovers and are skipped when the directory is
        /// read.
        /// </summary>
        private const string TEMP_EXTENSION = ".tmp";
        private const string DEFAULT_FILE_NAME = "savedata";
        /// <summary>
        /// Replaced in names on top of Path.GetInvalidFileNameChars, which lists fewer characters
        /// on some systems.
        /// </summary>
        private const string INVALID_FILE_NAME_CHARS = "<>:\"/\\|?*";

        private readonly IPlatformControl _control;
        private readonly PlatformSettings _settings;
        private readonly string _path;
        private readonly List<StorageEntry> _entries = new List<StorageEntry>();
        /// <summary>
        /// Work queued by Create, Override and Delete, waiting here until Update runs it.
        /// </summary>
        private readonly List<Action> _pendingOperations = new List<Action>();
        /// <summary>
        /// Guards _entries and _pendingOperations; file reads and writes happen outside it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Non-null while the storage-full notification is on screen, which keeps a second one from
        /// being shown.
        /// </summary>
        private Notification _storageFullNotification;

        public DesktopStorageModule(IPlatformControl control, PlatformSettings settings, string path)
        {
            _control = control;
            _settings = settings;
            _path = path;

            // Entries is filled here without raising added events; ReportEntries raises them
            // later.
            Read();
        }

        public override IEnumerable<StorageEntry> Entries
        {
            get
            {
                lock (_lock)
                {
                    return _entries.ToArray();
                }
            }
        }

        public override bool CanCreateNewItem
        {
            // Asks for room for one file of the maximum size on top of the reserve; with a maximum
            // of 0, nothing is reserved or asked for, so this is always true.
            get { return HasRoomFor(_settings.StorageMaxFileSize); }
        }

        public override void Create(string name, string extension, byte[] data, Action<StorageEntry, CreateResult> callback)
        {
            Enqueue(() =>
            {
                StorageEntry entry;
                // The callback receives a null entry when creation fails; the added event is
                // raised only for a created entry, and only after the callback.
                var result = CreateEntry(name, extension, data, out entry);

                if (callback != null)
                {
                    callback(entry, result);
                }

                if (result == CreateResult.OK)
                {
                    RaiseStorageEntryAdded(entry);
                }
            });
        }

        // the desktop keeps the file name of an entry; the name shown to the player is part of its data
        public override void Override(string name, StorageEntry entry, byte[] data, Action<StorageEntry, OverrideResult> callback)
        {
            Enqueue(() =>
            {
                var result = OverrideEntry(entry, data);

                if (callback != null)
                {
                    callback(entry, result);
                }

                if (result == OverrideResult.OK)
                {
                    // The changed event follows the callback, and only when the write succeeded.
                    RaiseStorageChanged();
                }
            });
        }

        public override void Delete(StorageEntry entry, Action<StorageEntry, DeleteResult> callback)
        {
            Enqueue(() =>
            {
                var result = DeleteEntry(entry);

                if (callback != null)
                {
                    callback(entry, result);
                }

                if (result == DeleteResult.OK)
                {
                    // The changed event follows the callback, and only when the file was deleted.
                    RaiseStorageChanged();
                }
            });
        }

        internal void ReportEntries()
        {
            // Iterates the copy returned by Entries, so handlers may change storage while the
            // events are raised.
            foreach (var entry in Entries)
            {
                RaiseStorageEntryAdded(entry);
            }
        }

        internal void Update()
        {
            Action[] operations;
            lock (_lock)
            {
                // When nothing is queued, returns without copying anything.
                if (_pendingOperations.Count == 0)
                {
                    return;
                }

                // The queue is swapped out under the lock and run outside it, so an operation or
                // its callback that queues more work has that work run on the next Update.
                operations = _pendingOperations.ToArray();
                _pendingOperations.Clear();
            }

            foreach (var operation in operations)
            {
                operation();
            }
        }

        private void Enqueue(Action operation)
        {
            lock (_lock)
            {
                _pendingOperations.Add(operation);
            }
        }

        private void Read()
        {
            string[] files;
            try
            {
                // The directory is created if it is missing; if this fails, the module starts with
                // no entries instead of throwing from its constructor.
                Directory.CreateDirectory(_path);
                files = Directory.GetFiles(_path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Storage: could not read " + _path + ": " + e.Message);
                return;
            }

            foreach (var file in files)
            {
                var extension = Path.GetExtension(file);
                // GetExtension includes the dot, so a file with no extension gives "" and a name
                // ending in a dot gives "."; both are skipped, as are ".tmp" leftovers.
                if (extension.Length <= 1 || extension == TEMP_EXTENSION)
                {
                    continue;
                }

                // "slot.sav" becomes an entry with file name "slot" and extension "sav".
                _entries.Add(ReadEntry(file, Path.GetFileNameWithoutExtension(file), extension.Substring(1)));
            }

            _control.Log("Storage: " + _entries.Count + " entries read, " + _entries.Count(e => e.Status == StorageEntry.EntryStatus.Corrupt) + " corrupt");
        }

        private StorageEntry ReadEntry(string file, string fileName, string extension)
        {
            var lastModification = File.GetLastWriteTime(file);
            try
            {
                return new StorageEntry(fileName, extension, File.ReadAllBytes(file), lastModification, StorageEntry.EntryStatus.OK);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Storage: could not read " + file + ": " + e.Message);
                // An unreadable file still becomes an entry, marked Corrupt with null data, so it
                // stays listed and its name stays taken.
                return new StorageEntry(fileName, extension, null, lastModification, StorageEntry.EntryStatus.Corrupt);
            }
        }

        private CreateResult CreateEntry(string name, string extension, byte[] data, out StorageEntry entry)
        {
            entry = null;

            // The size is checked before the space, so an oversized file reports FileTooLarge
            // rather than QuotaExceeded.
            if (IsTooLarge(data))
            {
                _control.Log("Storage: " + name + "." + extension + " is larger than " + _settings.StorageMaxFileSize + " bytes");
                return CreateResult.FileTooLarge;
            }

            // Exempt extensions skip the space check entirely, essential ones need only the free
            // space, and all others also need the reserve. Example: with a maximum of 1,000,000
            // bytes and two essential extensions, 2,000,000 bytes are reserved; with 2,500,000
            // bytes free, an ordinary 600,000-byte file is refused (it needs 2,600,000), while an
            // essential one is written.
            if (!IsQuotaExempt(extension) && !(IsEssential(extension) ? GetAvailableSpace() >= data.Length : HasRoomFor(data.Length)))
            {
                _control.Log("Storage: no room for " + name + "." + extension);
                ShowStorageFullNotification();
                return CreateResult.QuotaExceeded;
            }

            // The name may get a numeric suffix, so the entry's FileName can differ from the
            // requested name.
            var fileName = GetFreeFileName(name, extension);
            var file = GetFilePath(fileName, extension);
            if (!WriteFile(file, data))
            {
                return CreateResult.Failed;
            }

            // The entry is listed only after its file has been written, so a failed write adds
            // nothing.
            entry = new StorageEntry(fileName, extension, data, File.GetLastWriteTime(file), StorageEntry.EntryStatus.OK);
            lock (_lock)
            {
                _entries.Add(entry);
            }

            return CreateResult.OK;
        }

        private OverrideResult OverrideEntry(StorageEntry entry, byte[] data)
        {
            bool known;
            lock (_lock)
            {
                known = _entries.Contains(entry);
            }

            // An entry no longer in the list, such as one already deleted, gets NotFound without
            // touching the disk.
            if (!known)
            {
                return OverrideResult.NotFound;
            }

            if (IsTooLarge(data))
            {
                _control.Log("Storage: " + entry.FileName + "." + entry.Extension + " would be larger than " + _settings.StorageMaxFileSize + " bytes");
                return OverrideResult.FileTooLarge;
            }

            // The existing name and extension are kept; overwriting checks only the size limit,
            // not the space reserve.
            var file = GetFilePath(entry.FileName, entry.Extension);
            if (!WriteFile(file, data))
            {
                return OverrideResult.Failed;
            }

            // The entry is updated in place only after a successful write, which also turns a
            // Corrupt entry back to OK.
            entry.Data = data;
            entry.LastModification = File.GetLastWriteTime(file);
            entry.Status = StorageEntry.EntryStatus.OK;

            return OverrideResult.OK;
        }

        private DeleteResult DeleteEntry(StorageEntry entry)
        {
            // File.Delete does not throw for a missing file, so an entry whose file is already
            // gone is still deleted successfully.
            var file = GetFilePath(entry.FileName, entry.Extension);
            try
            {
                File.Delete(file);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Storage: could not delete " + file + ": " + e.Message);
                return DeleteResult.Failed;
            }

            lock (_lock)
            {
                // The entry is removed from the list only after its file is gone, so a failed
                // delete keeps it listed.
                _entries.Remove(entry);
            }

            return DeleteResult.OK;
        }

        // written beside the entry first, so that a failed write leaves the old file whole
        private bool WriteFile(string file, byte[] data)
        {
            // For example, "slot.sav" is first written as "slot.sav.tmp".
            var tempFile = file + TEMP_EXTENSION;
            try
            {
                File.WriteAllBytes(tempFile, data);
                if (File.Exists(file))
                {
                    // An existing file is swapped for the temporary one; a new file is made by
                    // moving the temporary file into place.
                    File.Replace(tempFile, file, null);
                }
                else
                {
                    File.Move(tempFile, file);
                }

                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Storage: could not write " + file + ": " + e.Message);
                // Removes a partly written temporary file, so a failed write leaves nothing
                // behind.
                DeleteTempFile(tempFile);

                // A failed write with less free space than the data needs is taken as a full disk
                // and reported to the player.
                if (GetAvailableSpace() < data.Length)
                {
                    ShowStorageFullNotification();
                }

                return false;
            }
        }

        private void DeleteTempFile(string tempFile)
        {
            try
            {
                File.Delete(tempFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                _control.Log("Storage: could not delete " + tempFile + ": " + e.Message);
            }
        }

        private string GetFilePath(string fileName, string extension)
        {
            return Path.Combine(_path, fileName + "." + extension);
        }

        private string GetFreeFileName(string name, string extension)
        {
            var baseName = ToFileName(name);
            var fileName = baseName;
            // Suffixes start at 2: if "Slot" is taken, the name becomes "Slot (2)", then "Slot
            // (3)", until neither the list nor the disk holds it.
            for (var i = 2; IsFileNameTaken(fileName, extension); i++)
            {
                fileName = baseName + " (" + i + ")";
            }

            return fileName;
        }

        // entries are told apart by their file name alone, whatever their extension
        private bool IsFileNameTaken(string fileName, string extension)
        {
            lock (_lock)
            {
                // This match ignores case and extension; the disk check below catches files under
                // this extension that are not in the list.
                if (_entries.Any(e => string.Equals(e.FileName, fileName, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return File.Exists(GetFilePath(fileName, extension));
        }

        private static string ToFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var chars = (name ?? string.Empty).ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                // Control, platform-invalid and listed characters all become underscores, so
                // "a/b:c" gives "a_b_c".
                if (char.IsControl(chars[i]) || invalid.Contains(chars[i]) || INVALID_FILE_NAME_CHARS.IndexOf(chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }

            // Surrounding spaces and trailing dots are cut, and a name that ends up empty, as from
            // null or "...", falls back to DEFAULT_FILE_NAME.
            var fileName = new string(chars).Trim().TrimEnd('.');
            return fileName.Length > 0 ? fileName : DEFAULT_FILE_NAME;
        }

        private bool IsTooLarge(byte[] data)
        {
            // A maximum of 0 or less means there is no size limit.
            return _settings.StorageMaxFileSize > 0 && data.Length > _settings.StorageMaxFileSize;
        }

        private bool IsQuotaExempt(string extension)
        {
            // Extensions are compared exactly and without the dot, in the same form in which
            // entries store them.
            return _settings.IgnoreQuotaStorageExtensions != null && _settings.IgnoreQuotaStorageExtensions.Contains(extension);
        }

        private bool IsEssential(string extension)
        {
            return _settings.EssentialStorageExtensions != null && _settings.EssentialStorageExtensions.Contains(extension);
        }

        // the desktop has no storage quota of its own: the disk is the limit, less room kept for one
        // file of each essential extension, so that they can still be written when the disk fills up
        private bool HasRoomFor(long size)
        {
            var essentialCount = _settings.EssentialStorageExtensions != null ? _settings.EssentialStorageExtensions.Length : 0;
            // The cast comes before the multiplication so that it is done in long, e.g. 1,000,000
            // bytes times 3 essential extensions reserves 3,000,000 bytes.
            var reserved = (long)_settings.StorageMaxFileSize * essentialCount;
            return GetAvailableSpace() >= size + reserved;
        }

        private long GetAvailableSpace()
        {
            try
            {
                return new DriveInfo(_path).AvailableFreeSpace;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                // When free space cannot be read, it counts as unlimited, so the space checks pass
                // and only the write itself can fail.
                return long.MaxValue;
            }
        }

        private void ShowStorageFullNotification()
        {
            if (_storageFullNotification != null)
            {
                // While the notification is still on screen, a new one is not shown.
                return;
            }

            _storageFullNotification = new Notification(NotificationType.StorageFull, new[] { NotificationOptions.Ok }, OnStorageFullOptionSelected);
            _control.ShowNotification(NotificationChannel.Storage, _storageFullNotification);
        }

        private void OnStorageFullOptionSelected(NotificationOptions option)
        {
            var notification = _storageFullNotification;
            // Cleared before removal, so a later full disk can show a new notification.
            _storageFullNotification = null;
            _control.RemoveNotification(NotificationChannel.Storage, notification);
        }
    }
}
