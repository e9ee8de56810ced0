/*
 * Reads entity nodes from XML into Entity objects and stores them in a dictionary supplied by the
 * caller, keyed by id. It also reports the actor entity and the export package entity it finds.
 * The string overload wraps the text in an XmlHelper and passes it to the XmlHelper overload. An
 * entity whose id is already present under a different system name is skipped with a warning. The
 * same id under the same system name replaces the earlier entry.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// Helper class for direct parsing of pde xml files
    /// </summary>
    public static class EntityParser
    {
        public static bool Parse(string xmlData, Dictionary<int, Entity> entities, out Entity mainEntity, out Entity packageEntity)
        {
            XmlHelper xmlDocument = XmlHelper.FromString(xmlData);
            return EntityParser.Parse(xmlDocument, entities, out mainEntity, out packageEntity);
        }


        public static bool Parse(XmlHelper doc, Dictionary<int, Entity> entities, out Entity mainEntity,
            out Entity packageEntity)
        {
            // The outs are cleared first, so a document with no actor or package leaves them null
            // and still returns true.
            mainEntity = null;
            packageEntity = null;

            foreach (XmlHelper entityNode in doc.GetChildNodesOnly("entity"))
            {
                Entity entity = new Entity();

                //Attributes
                entity.Id = entityNode.GetAttribute("id", 0);
                entity.SystemName = entityNode.GetAttribute("systemname", string.Empty);
                entity.Type = entityNode.GetAttribute("type", string.Empty);

                //Properties
                List<Property> properties = new List<Property>();
                foreach (XmlHelper propertyNode in entityNode.GetChildNodesOnly("property"))
                {
                    Property property = new Property();
                    property.Name = propertyNode.GetAttribute("key", string.Empty);
                    property.Value = propertyNode.GetAttribute("value", string.Empty);
                    property.Type = propertyNode.GetAttribute("type", string.Empty);
                    properties.Add(property);
                }
                entity.Properties = properties.ToArray();

                // The check also applies to entries left from earlier calls that used the same
                // dictionary.
                if (entities.ContainsKey(entity.Id) && entity.SystemName != entities[entity.Id].SystemName)
                {
                    Debug.LogWarning("duplicate entity id found:" + entity.Id + " (" + entity.SystemName + " vs " +
                                   entities[entity.Id].SystemName + ")");
                    continue;
                }
                entities[entity.Id] = entity;

                if (entity.Type == "actor")
                {
                    // A second actor ends parsing with false; mainEntity keeps the first actor,
                    // the second is already stored, and later nodes are not read.
                    if (mainEntity != null) return false;
                    mainEntity = entity;
                }
                else if (entity.Type == "animation")
                {
                    // Animation entities are stored above but need no further handling.
                    continue;
                }
                else if (entity.Type == "exportpackage")
                {
                    // With several export packages, the last one read wins.
                    packageEntity = entity;
                }
            }

            return true;
        }
    }
}
