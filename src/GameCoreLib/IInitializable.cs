/*
 * GameCoreRoot waits for MayInitialize, calls Initialize, then polls IsInitialized.
 */
namespace GalsaNia.GameCoreLib
{
    public interface IInitializable
    {
        bool IsInitialized { get; }

        bool MayInitialize { get; }

        void Initialize();
    }
}
