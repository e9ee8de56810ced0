/*
 * Serializable data types for imported entities: a wrapper holding an entity array,
 * name/value/type properties, and entities whose typed getters read those properties. Every typed
 * getter goes through GetStringProperty, so a missing key and an empty value both fall back to the
 * given default.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Animations
{
    [Serializable]
    public class EntityImport
    {
        public Entity[] Entities;
    }

    [Serializable]
    public class Property
    {
        public string Name;
        public string Value;
        public string Type;       
    }

    [Serializable]
    public class Entity
    {
        public string SystemName;
        public int Id;
        public string Type;
        public Property[] Properties;
        public int[] Referencing;

        //JSON Specific
        public string Name;
        public string RootTemplateName;

        /// <summary>
        /// gets a string property
        /// </summary>
        public string GetStringProperty(string key, string @default = "")
        {
            // Properties must not be null here; if several properties share a name, the first
            // match wins.
            var prop = this.Properties.FirstOrDefault(p => p.Name == key);
            if (prop != null) return prop.Value;
            return @default;
        }

        public float GetFloatProperty(string key, float @default = 0f)
        {
            // Commas become dots so that "1,5" parses as 1.5 under the invariant culture, whatever
            // the machine's locale.
            string value = this.GetStringProperty(key).Replace(',', '.');
            if (string.IsNullOrEmpty(value)) { return @default; }

            float result;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) return result;
            return @default;
        }

        /// <summary>
        /// gets a int property
        /// </summary>
        public int GetIntProperty(string key, int @default = 0)
        {
            string value = this.GetStringProperty(key);
            if (string.IsNullOrEmpty(value)) { return @default; }

            int result;
            // Text that is not an integer, such as "abc", gives the default instead of throwing.
            if (int.TryParse(value, out result)) return result;
            return @default;
        }

        /// <summary>
        /// gets a boolean property. supports true/false and integer values
        /// </summary>
        public bool GetBoolProperty(string key, bool @default = false)
        {
            string value = this.GetStringProperty(key);
            if (string.IsNullOrEmpty(value)) { return @default; }
            bool result;
            
            // bool.TryParse accepts "true" and "false" in any letter case; failing that, any
            // integer counts, so "2" gives true and "0" gives false.
            if (bool.TryParse(value, out result)) return result;
            int intVal;
            if (int.TryParse(value, out intVal)) return intVal != 0;

            return @default;
        }

        /// <summary>
        /// checks if this entity has a property
        /// </summary>
        public bool HasProperty(string key)
        {
            // Only presence is checked, so a key with an empty value still counts here even though
            // the getters return their defaults for it.
            return Properties.Any(p => p.Name == key);
        }
    }
}
