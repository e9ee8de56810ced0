namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class CloseupContextProvider : ContextProvider, ICloseupContextProvider
    {    }
}
