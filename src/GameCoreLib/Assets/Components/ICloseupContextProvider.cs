namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ICloseupContextProvider : IContextProvider
    {    }
}
