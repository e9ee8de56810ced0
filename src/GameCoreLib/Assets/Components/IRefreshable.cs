/*
 * Contract for objects that can be told to refresh themselves.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IRefreshable
    {
        void Refresh();
    }
}
