namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IAssetCustomDataComponent : IAssetComponent
    {
        void SetData(string key, string value);

        string GetData(string key);

        bool HasData(string key);

        void RemoveData(string key);
    }
}
