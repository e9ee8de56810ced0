namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ICompanionComponent : IAssetComponent
    {    }
}
