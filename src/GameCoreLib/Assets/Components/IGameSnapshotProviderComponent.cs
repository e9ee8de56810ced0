/*
 * Joins the game snapshot contract with the asset component contract and adds no members.
 */
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface IGameSnapshotProviderComponent : IGameSnapshot, IAssetComponent
    {
    }
}
