/*
 * One stored file. Name and extension are fixed at construction, while data, last modification
 * time and status can be changed only within the toolkit assembly.
 */
using System;

namespace GalsaNia.PlatformToolkit.Storage
{
    public class StorageEntry
    {
        public enum EntryStatus
        {
            OK,
            Corrupt
        }

        public StorageEntry(string fileName, string extension, byte[] data, DateTime lastModification, EntryStatus status)
        {
            FileName = fileName;
            Extension = extension;
            // The array is kept as given, not copied, so changes the caller makes to it show in
            // the entry.
            Data = data;
            LastModification = lastModification;
            Status = status;
        }

        public string FileName { get; private set; }

        public string Extension { get; private set; }

        public byte[] Data { get; internal set; }

        public DateTime LastModification { get; internal set; }

        public EntryStatus Status { get; internal set; }
    }
}
