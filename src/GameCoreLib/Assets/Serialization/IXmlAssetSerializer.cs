/*
 * Writes asset properties to an XML node as child nodes and reads them back.
 */
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.Assets.Serialization
{
    public interface IXmlAssetSerializer
    {
        void SerializeProperties(XmlHelper node, AssetProperties properties);

        void DeserializeProperties(XmlHelper node, AssetProperties properties);
    }
}
