/*
 * Parses the owner's Actions property as XML on every call, turning each action child element into
 * a dictionary from attribute name to value. Blocking and Interuptible are plain flags read from
 * the owner's properties in the same way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    // The property "Actions" holds the actions as XML:
    // <actions><action type="Place" SceneObjectId="chr_david" TargetId="pos_door"/>…</actions>
    public class SequenceComponent : AssetComponent, ISequenceComponent
    {
        public bool Blocking
        {
            get { return GetBool("Blocking"); }
        }

        public bool Interuptible
        {
            get { return GetBool("Interuptible"); }
        }

        public IEnumerable<IDictionary<string, string>> GetActions()
        {
            var xml = Get("Actions", string.Empty).Trim();
            // An empty or whitespace-only property gives no actions without calling the parser.
            if (xml.Length == 0)
            {
                return new List<IDictionary<string, string>>();
            }
            try
            {
                // Only child nodes named action are used, and each attribute becomes one entry;
                // the class comment's example gives the keys type, SceneObjectId and TargetId.
                return XmlHelper.FromString(xml).GetChildNodesOnly("action")
                    .Select(a => (IDictionary<string, string>)a.Elelemt.Attributes.OfType<XmlAttribute>().ToDictionary(x => x.Name, x => x.Value))
                    .ToList();
            }
            catch (XmlException e)
            {
                // Malformed XML is logged and treated as no actions instead of being thrown to the
                // caller.
                Logger.Log("Sequence '" + Owner.Id + "' has unreadable actions: " + e.Message);
                return new List<IDictionary<string, string>>();
            }
        }
    }
}
