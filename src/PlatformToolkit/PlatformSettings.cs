/*
 * Settings the game gives the toolkit: its names and application id, an achievement mapping,
 * storage limits and extension lists, and a DRM flag. The desktop toolkit throws when UseDrm is
 * set.
 */
using System.Collections.Generic;

namespace GalsaNia.PlatformToolkit
{
    public class PlatformSettings
    {
        public string GameLongName { get; set; }

        public string GameShortName { get; set; }

        public string ApplicationId { get; set; }

        public Dictionary<string, string> AchievementMapping { get; set; }

        public int StorageMaxFileSize { get; set; }

        public bool UseDrm { get; set; }

        public string[] EssentialStorageExtensions { get; set; }

        public string[] IgnoreQuotaStorageExtensions { get; set; }
    }
}
