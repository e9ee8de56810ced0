namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class AssetCustomDataComponent : AssetComponent, IAssetCustomDataComponent
    {
        public void SetData(string key, string value)
        {
            Set("Data." + key, value);
        }

        public string GetData(string key)
        {
            return Get("Data." + key);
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
