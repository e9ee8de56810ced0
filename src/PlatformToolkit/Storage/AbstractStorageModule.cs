/*
 * Base for a platform's save storage. It lists entries, and creates, overrides and deletes them
 * through callbacks that receive the entry and a result code. Subclasses report additions and
 * other changes through the two protected raise methods, which invoke the events.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.PlatformToolkit.Storage
{
    public abstract class AbstractStorageModule
    {
        public enum CreateResult
        {
            OK,
            FileTooLarge,
            QuotaExceeded,
            Failed
        }

        public enum OverrideResult
        {
            OK,
            FileTooLarge,
            NotFound,
            Failed
        }

        public enum DeleteResult
        {
            OK,
            Failed
        }

        public event Action<StorageEntry> StorageEntyAdded;

        public event EventHandler StorageChanged;

        public abstract IEnumerable<StorageEntry> Entries { get; }

        public abstract bool CanCreateNewItem { get; }

        /// <summary>
        /// The callback gets the entry and OK, or the reason it failed: too large, over quota, or a
        /// general failure.
        /// </summary>
        public abstract void Create(string name, string extension, byte[] data, Action<StorageEntry, CreateResult> callback);

        public abstract void Override(string name, StorageEntry entry, byte[] data, Action<StorageEntry, OverrideResult> callback);

        public abstract void Delete(StorageEntry entry, Action<StorageEntry, DeleteResult> callback);

        protected void RaiseStorageEntryAdded(StorageEntry entry)
        {
            // The handler is copied first, so one removed between the check and the call can't
            // cause a null reference.
            var handler = StorageEntyAdded;
            if (handler != null)
            {
                handler(entry);
            }
        }

        protected void RaiseStorageChanged()
        {
            var handler = StorageChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
