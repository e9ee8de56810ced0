/*
 * Contract for a lookup of scene object identifiers, found by logic asset, asset id or alias, with
 * queries for interactables, inventory hotspots or any predicate. Entries can be inserted, removed
 * or cleared, and Rebuild returns an IJob instead of returning nothing.
 */
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes {

	public interface ISceneObjectMap {

		IJob Rebuild();

		SceneObjectIdentifier GetAssetRepresentation(Asset logicAsset);
		SceneObjectIdentifier GetAssetRepresentation(string assetId);
		SceneObjectIdentifier GetAssetByAlias(string actorName);
		IEnumerable<SceneObjectIdentifier> GetInteractableRepresentations();
		void GetInteractableRepresentations(List<SceneObjectIdentifier> target);
		IEnumerable<SceneObjectIdentifier> GetInteractableInventoryHotspots(IInventoryAssetComponent item);

		void InsertItem(SceneObjectIdentifier identifier);
		void RemoveItem(SceneObjectIdentifier identifier);
		IEnumerable<SceneObjectIdentifier> GetAssetsWhere(System.Func<SceneObjectIdentifier, bool> where);
		void Clear();

		IEnumerable<string> AllKnownRepresentations { get; }
	}

}
