/*
 * Keeps package name and file pairs in insertion order. AddPackage appends without checking
 * duplicates, and Packages exposes the list itself.
 */
using System.Collections.Generic;

namespace GalsaNia.GameCoreLib.Assets
{
    // The logic packages to load: their names and files.
    public class AssetManifest
    {
        private readonly List<KeyValuePair<string, string>> _packages = new List<KeyValuePair<string, string>>();

        public IEnumerable<KeyValuePair<string, string>> Packages
        {
            get { return _packages; }
        }

        public void AddPackage(string name, string file)
        {
            _packages.Add(new KeyValuePair<string, string>(name, file));
        }
    }
}
