/*
 * Three intensity levels a RumbleAction can carry, from Low to High.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public enum RumbleIntensity
    {
        Low,
        Medium,
        High
    }
}
