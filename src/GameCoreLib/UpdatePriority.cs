/*
 * Names the update priority; Normal is an alias of Default, both zero.
 */
namespace GalsaNia.GameCoreLib
{
    public enum UpdatePriority
    {
        Default = 0,
        Normal = Default
    }
}
