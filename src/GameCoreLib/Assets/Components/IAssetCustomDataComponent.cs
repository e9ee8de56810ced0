/*
 * Contract for storing, reading, testing and removing typed values under free string keys on an
 * asset.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IAssetCustomDataComponent : IAssetComponent
    {
        void SetData<T>(string key, T value);

        T GetData<T>(string key, T defaultValue);

        bool HasData(string key);

        void RemoveData(string key);
    }
}
