/*
 * Reads a manifest XML file into an AssetManifest. Each package element yields a name and a file
 * path resolved against the manifest's folder.
 */
using System.IO;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.Assets
{
    public static class AssetManifestFactory
    {
        // <manifest><package name="core" file="core.xml"/>…</manifest>; files are relative to the manifest's folder.
        public static AssetManifest BuildFromXml(string path)
        {
            var manifest = new AssetManifest();
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            using (var stream = File.OpenRead(path))
            {
                foreach (var package in new XmlHelper(stream).GetChildNodesOnly("package"))
                {
                    var name = package.GetAttribute("name", string.Empty);
                    // Without a file attribute, the fallback is the name plus ".xml". An absolute
                    // file value replaces the folder, as Path.Combine does.
                    manifest.AddPackage(name, Path.Combine(folder, package.GetAttribute("file", name + ".xml")));
                }
            }
            return manifest;
        }
    }
}
