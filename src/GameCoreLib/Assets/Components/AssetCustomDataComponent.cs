using System;
using System.Globalization;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class AssetCustomDataComponent : AssetComponent, IAssetCustomDataComponent
    {
        public void SetData<T>(string key, T value)
        {
            Set("Data." + key, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        // The stored text as a T: a string, a number, a bool or an enum; the default where none is stored.
        public T GetData<T>(string key, T defaultValue)
        {
            var text = Get("Data." + key);
            if (text == null)
            {
                return defaultValue;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
        }

        public bool HasData(string key)
        {
            return Owner.Properties.Has("Data." + key);
        }

        public void RemoveData(string key)
        {
            Owner.Properties.Remove("Data." + key);
        }
    }
}
