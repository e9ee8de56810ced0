/*
 * Loads the manifest's asset packages; the manifest is set before loading.
 */
namespace GalsaNia.GameCoreLib.Assets
{
    public interface IAssetLoader
    {
        void SetManifest(AssetManifest manifest);

        IAsyncOp LoadAllPackages();
    }
}
