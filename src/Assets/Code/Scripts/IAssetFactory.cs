/*
 * Creates and releases asset representations: logic representations, puzzle and inventory item
 * instances under a parent, and location and chapter targeting. Each call returns an IJob to wait
 * on; the inventory viewer polls IsDone and treats a null job as finished.
 */
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface IAssetFactory
    {
        IJob Clear();

        IJob SetTargetedContext(IContextProvider location, IContextProvider chapter, string tag);

        IJob ReleaseNonTargetedRepresentations(IContextProvider location, IContextProvider chapter);

        IJob CreateLogicRepresentation(Asset logicAsset, string locationContextId = null, string contextChangeTag = null);

        IJob DestroyLogicRepresentation(Asset logicAsset);

        IJob InstantiatePuzzleRepresentation(Asset logicAsset, Transform parent);

        IJob DestroyPuzzleRepresentation(Asset logicAsset);

        IJob InstantiateInventoryItem(Asset logicAsset, Transform parent);

        IJob DestroyInventoryItem(Asset logicAsset);
    }
}
