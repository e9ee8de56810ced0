/*
 * Links Unity scene objects to logic assets by keeping one SceneObjectIdentifier per asset id,
 * each initialized with its asset from the AssetPool. Rebuild empties the map, collects every
 * identifier in the loaded scene, inserts each one, and then restores persisted state on the
 * stored entries. A context-changing message empties the map unless the change is on the
 * "location" layer between two contexts with the same root context asset. Lookups find entries by
 * id, by alias, by predicate, or by interactability, which also asks the lazily resolved game
 * control whether the asset's context receiver is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Actions;
using UnityEngine;
using Component = UnityEngine.Component;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes
{
	public class SceneObjectMap : ISceneObjectMap
	{
		#region Constants

		private const bool CREATE_TEMP_ASSETS = true;

		#endregion

		#region Attributes

		/// <summary>
		/// Keyed by AssetId; the first identifier inserted for an id stays, and later ones with
		/// that id are ignored.
		/// </summary>
		private Dictionary<string, SceneObjectIdentifier> _objects = new Dictionary<string, SceneObjectIdentifier>();
		private IGameControl _control;

		#endregion

		#region Constructors & Publics
		public SceneObjectMap(IMessageBus bus)
		{
			bus.Subscribe<CurrentContextChangingMessage>(OnContextChanging);
		}

		public IEnumerable<string> AllKnownRepresentations
		{
			get { return _objects.Keys; }
		}

		/// <summary>
		/// Resolved from the ServiceLocator on first use and cached; if the lookup gives null, it
		/// is tried again on the next access.
		/// </summary>
		private IGameControl Control
		{
			get
			{
				if (_control == null)
				{
					_control = ServiceLocator.GetService<IGameControl>();
				}
				return _control;
			}
		}

		private void OnContextChanging(CurrentContextChangingMessage msg)
		{
			if (!IsCloseupSceneChange(msg))
			{
				Clear();
			}
		}

		/// <summary>
		/// True only on the "location" layer when both ids resolve to contexts whose RootContext
		/// asset ids match, e.g. old and new both rooted at "A" keep the map intact.
		/// </summary>
		private bool IsCloseupSceneChange(CurrentContextChangingMessage msg)
		{
			if (msg.Layer != "location") return false;
        
			AssetPool pool = ServiceLocator.GetService<AssetPool>();
			IContextProvider oldContext = pool.GetComponentById<IContextProvider>(msg.OldContextId);
			IContextProvider newContext = pool.GetComponentById<IContextProvider>(msg.NewContextId);

			if (oldContext == null || newContext == null) return false;

			if (oldContext.RootContext.AssetId == newContext.RootContext.AssetId) return true;

			return false;
		}

		public void Clear()
		{
			_objects.Clear();
		}

		public IJob Rebuild()
		{
			// Clearing first drops entries left from the previous scene, so only objects found now
			// are mapped.
			Clear();

			SceneObjectIdentifier[] identifiers = Object.FindObjectsOfType<SceneObjectIdentifier>();
			foreach (SceneObjectIdentifier identifier in identifiers)
			{
				InsertItem(identifier);
			}

			// Walks the map rather than the found array, so a duplicate-id identifier that was
			// skipped gets no restore, and restoring starts only after every stored identifier is
			// initialized.
			foreach (SceneObjectIdentifier item in _objects.Values)
			{
				if (item.Persistance != null)
				{
					item.Persistance.RestoreAll();
				}
			}

			// No job is returned; all work is done synchronously above.
			return null;
		}

		/// <summary>
		/// When the pool has no asset for the id, a temporary one is created so the identifier is
		/// still initialized; a duplicate id leaves the new identifier uninitialized.
		/// </summary>
		public void InsertItem(SceneObjectIdentifier identifier)
		{
			AssetPool pool = ServiceLocator.GetService<AssetPool>();
			if (!_objects.ContainsKey(identifier.AssetId))
			{
				Asset logicAsset = pool.GetAssetById(identifier.AssetId);

				if (logicAsset == null)
				{
					logicAsset = pool.CreateTemporaryAsset(identifier.AssetId);
				}
				_objects[identifier.AssetId] = identifier;
				identifier.Initialize(logicAsset);
			}
		}

		public void RemoveItem(SceneObjectIdentifier identifier)
		{
			AssetPool pool = ServiceLocator.GetService<AssetPool>();
			// Removes whatever entry has this id, even if it is a different instance from the one
			// passed.
			if (_objects.ContainsKey(identifier.AssetId))
			{
				_objects.Remove(identifier.AssetId);
			}
		}

		public SceneObjectIdentifier GetAssetRepresentation(string assetId)
		{
			if (_objects.ContainsKey(assetId))
			{
				return _objects[assetId];
			}
			return null;
		}

		/// <summary>
		/// A null asset throws here, because its Id is read directly.
		/// </summary>
		public SceneObjectIdentifier GetAssetRepresentation(Asset logicAsset)
		{
			return GetAssetRepresentation(logicAsset.Id);
		}

		public SceneObjectIdentifier GetAssetByAlias(string id)
		{
			// Returns the first match in dictionary enumeration order, or null; when several
			// identifiers list the same alias, that order picks the winner.
			var result = _objects.Values.FirstOrDefault(ident => ident.ValidIds != null && ident.ValidIds.Contains(id));

			return result;
		}

		/// <summary>
		/// Lazy: filtering runs during enumeration, and changing the map mid-enumeration throws
		/// InvalidOperationException.
		/// </summary>
		public IEnumerable<SceneObjectIdentifier> GetInteractableRepresentations()
		{
			foreach (var identifier in _objects.Values)
			{
				if (IsInteractableIdentifier(identifier))
				{
					yield return identifier;
				}
			}
		}

		public void GetInteractableRepresentations(List<SceneObjectIdentifier> target)
		{
			// Overload that fills a caller-supplied list, emptied first so it holds only the
			// current result.
			target.Clear();

			foreach (var identifier in _objects.Values)
			{
				if (IsInteractableIdentifier(identifier))
				{
					target.Add(identifier);
				}
			}
		}

		private bool IsInteractableIdentifier(SceneObjectIdentifier identifier)
		{
			Asset asset = identifier.LogicAsset;
			if (asset == null)
			{
				return false;
			}
			if (!asset.HasComponent<IInteractionComponent>())
			{
				return false;
			}
			if (!asset.GetComponent<IInteractionComponent>().HasInteractions())
			{
				return false;
			}
			if (!asset.HasComponent<IContextReciever>())
			{
				return false;
			}
			var context = asset.GetComponent<IContextReciever>();
			if (context == null)
			{
				return false;
			}
			if (!Control.IsRecieverInCurrentContexts(context))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Hotspots with no interaction modes, or whose asset has no scene representation, are
		/// skipped; a null item yields nothing.
		/// </summary>
		public IEnumerable<SceneObjectIdentifier> GetInteractableInventoryHotspots(
			IInventoryAssetComponent item)
		{
			if (item == null) yield break;

			foreach (AssetRef<IInteractionComponent> hotspot in item.Hotspots)
			{
				if (hotspot.Component.GetInteractionModes().Count() == 0) continue;
				SceneObjectIdentifier identifier = GetAssetRepresentation(hotspot.Asset);

				if (identifier != null)
				{
					yield return identifier;
				}
			}
		}

		public IEnumerable<SceneObjectIdentifier> GetAssetsWhere(Func<SceneObjectIdentifier, bool> where)
		{
			foreach (SceneObjectIdentifier identifier in _objects.Values)
			{
				if (where(identifier))
				{
					yield return identifier;
				}
			}
		}

		#endregion
	}
}
