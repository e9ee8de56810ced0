/*
 * A context provider exposing two boolean asset properties, PlayerMovable and PlayerVisible, read
 * through GetBool.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class CloseupContextProvider : ContextProvider, ICloseupContextProvider
    {
        public bool PlayerMovable
        {
            get { return GetBool("PlayerMovable"); }
        }

        public bool PlayerVisible
        {
            get { return GetBool("PlayerVisible"); }
        }
    }
}
