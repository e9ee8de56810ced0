/*
 * Names the update loop code runs in; the many names alias only four values.
 */
namespace GalsaNia.GameCoreLib
{
    public enum UpdateType
    {
        Default = 0,
        Fixed = 1,
        Late = 2,
        Unscaled = 3,
        Update = Default,
        Main = Default,
        Frame = Default,
        InGame = Default,
        Input = Default,
        LateUpdate = Late,
        InputLate = Late
    }
}
