/*
 * Moves asset properties between XML nodes and the asset pool. It writes properties as child nodes
 * and reads them back. It gathers the changed properties of every pooled asset and reloads one
 * asset's properties from a stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.Assets.Serialization
{
    // Properties as <property name="...">value</property> children of a node; what a savegame keeps of the assets.
    public class AssetSerializer : IXmlAssetSerializer, IAssetModificationsSerializer, IAssetSerializer
    {
        private readonly AssetPool _pool;

        public AssetSerializer(AssetPool pool)
        {
            _pool = pool;
        }

        public void SerializeProperties(XmlHelper node, AssetProperties properties)
        {
            foreach (var property in properties)
            {
                var child = node.CreateChildNode("property");
                child.SetAttribute("name", property.Key);
                child.SetText(property.Value);
            }
        }

        public void DeserializeProperties(XmlHelper node, AssetProperties properties)
        {
            foreach (var child in node.GetChildNodesOnly("property"))
            {
                // Assigns into the existing set, so properties absent from the node keep their
                // values and a repeated name keeps the last one.
                properties[child.GetAttribute("name", string.Empty)] = child.GetText();
            }
        }

        public IEnumerable<AssetProperties> CollectAllModifications()
        {
            // Assets without modifications are left out; ToList fixes the result at call time, not
            // when it is enumerated.
            return _pool.GetAssets().Select(a => a.Properties.GetModifications()).Where(m => m.Any()).ToList();
        }

        // Reads the asset anew from a package file that holds it, as the editor saved it.
        public void ReloadAsset(Asset asset, Stream stream)
        {
            var package = new XmlHelper(stream);
            // Accepts a stream whose root is the asset node itself, or a package whose asset
            // children are searched for the first one with a matching id.
            var node = package.Name == "asset" ? package : package.GetChildNodesOnly("asset").FirstOrDefault(a => a.GetAttribute("id", string.Empty) == asset.Id);
            if (node == null)
            {
                Logger.Log("Asset '" + asset.Id + "' is not in the reloaded file");
                return;
            }
            // Clears all properties first, copying them with ToList so the collection isn't
            // changed while enumerated; properties absent from the file are therefore gone
            // afterwards.
            foreach (var property in asset.Properties.ToList())
            {
                asset.Properties.Remove(property.Key);
            }
            DeserializeProperties(node, asset.Properties);
            // The reloaded values become the new loaded state before the asset refreshes from
            // them.
            asset.Properties.MarkLoaded();
            asset.RefreshProperties();
        }
    }
}
