namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class CompanionComponent : AssetComponent, ICompanionComponent
    {    }
}
