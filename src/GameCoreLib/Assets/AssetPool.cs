namespace GalsaNia.GameCoreLib.Assets
{
    public class AssetPool
    {
    }
}
