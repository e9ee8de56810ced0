using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Animations.Config
{
    /// <summary>
    /// defines a property collection
    /// </summary>
    [Serializable]
    public class AutoAnimationPropertyCollection
    {
        /// <summary>
        /// list of properties
        /// </summary>
        public List<AutoAnimationProperty> Properties;

        /// <summary>
        /// gets a property 
        /// </summary>
        public T GetProperty<T>(string key, T defaultValue = default(T)) where T : IComparable
        {
            for (int i = 0; i < Properties.Count; i++)
            {
                AutoAnimationProperty property = Properties[i];
                if (property != null && property.Key == key) return (T)Convert.ChangeType(property.Value, typeof(T));
            }
            return defaultValue;
        }

        /// <summary>
        /// gets a boolean property. supports true/false and integer values
        /// </summary>
        public bool GetBoolProperty(string key, bool @default = false)
        {
            string value = GetProperty<string>(key);
            if (string.IsNullOrEmpty(value)) { return @default; }
            bool result;

            if (bool.TryParse(value, out result)) return result;
            int intVal;
            if (int.TryParse(value, out intVal)) return intVal != 0;
            return @default;
        }

        /// <summary>
        /// checks if a property is set
        /// </summary>
        public bool HasProperty(string key)
        {
            return Properties.Any(p => p.Key == key);
        }
    }
}
