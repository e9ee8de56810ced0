/*
 * Holds one savegame: a small header with name, played time, version, screenshot, contexts, active
 * player and camera, plus the serialized properties of every modified asset. Loading starts with
 * FromStorageEntry, which reads only the header with a streaming reader; Initialize later parses
 * the full data and writes the saved properties back into the asset pool. Saving goes through
 * FillWithCurrentState, which captures the running game, and then ToXml, which writes the tree in
 * the element layout the header parser expects, with the assets subtree last.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Assets.Serialization;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.PlatformToolkit.Storage;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
	public class SavegameItem : IGameSnapshot
	{
		string _activePlayerId;
		/// <summary>
		/// Root of the saved asset property tree; null until FillWithCurrentState builds it or
		/// EnsureModifiedProperties parses it from StorageEntry.
		/// </summary>
		XmlHelper _modifiedProperties;
		readonly List<string> _currentContextIds = new List<string>();

		public string Name { get; set; }
		public System.DateTime LastModification
		{ 
			get
			{
				// Reads through StorageEntry, so an entry must be assigned first, as
				// FromStorageEntry does.
				return this.StorageEntry.LastModification;
			}
		}
		public System.TimeSpan PlayedTime { get; private set; }
		public byte[] Screenshot { get; private set; }
        public Texture2D ScreenshotTexture { get; set; }
		public string Version { get; private set; }

		public StorageEntry StorageEntry { get; set; }
		public bool IsAutosave { get; set; }

		public string ContextTag
		{
			get
			{
				return "savegame";
			}
		}

		public IEnumerable<IContextProvider> CurrentContexts
		{
			get
			{
				// IDs are resolved through the AssetPool each time the sequence is enumerated, not
				// when the save is parsed.
				foreach (string id in _currentContextIds)
				{
					yield return ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>(id);
				}
			}
		}

		public AssetRef<IContextReciever> ActivePlayer
		{
			get
			{
				return new AssetRef<IContextReciever>(_activePlayerId);
			}
			set
			{
				throw new System.NotImplementedException();
			}
		}

		public string ActiveCameraId { get; set; }

		/// <summary>
		/// An ID missing from the pool gets a temporary asset, so its saved state is still applied.
		/// This needs StorageEntry unless FillWithCurrentState has already built the tree.
		/// </summary>
		public void Initialize()
		{
			var assetPool = ServiceLocator.GetService<AssetPool>();
			var assetSerializer = ServiceLocator.GetService<IXmlAssetSerializer>();

			this.EnsureModifiedProperties();

			foreach (var assetProp in this._modifiedProperties.GetChildNodes("asset"))
			{
				string id = assetProp.GetAttribute("assetId", string.Empty);
				var asset = assetPool.GetAssetById(id);
				if (asset == null)
				{
					asset = assetPool.CreateTemporaryAsset(id);
				}
				assetSerializer.DeserializeProperties(assetProp, asset.Properties);
				asset.RefreshProperties();
			}
		}

		/// <summary>
		/// Parses the whole save once and caches only its assets node; later calls reuse that node.
		/// </summary>
		void EnsureModifiedProperties()
		{
			if (this._modifiedProperties == null)
			{
				using (var stream = new MemoryStream(this.StorageEntry.Data))
				{
					var savegameTree = new XmlHelper(stream);
					this._modifiedProperties = savegameTree.GetChildNode("assets");
				}
			}
		}

		public void Activate()
		{
		}
	
		public static SavegameItem FromStorageEntry(StorageEntry entry)
		{
		    var startTime = System.DateTime.Now;
			var snapshot = SavegameItem.ParseXmlMetaData(entry.Data);
			snapshot.StorageEntry = entry;
			// Autosaves are told apart only by the entry's file extension, compared exactly.
			snapshot.IsAutosave = (snapshot.StorageEntry.Extension == "ksa");
		    Debug.Log("parsed savegame XML for " + entry.FileName + " in " + (long)(System.DateTime.Now - startTime).TotalMilliseconds + " ms");
		    return snapshot;
		}

		static SavegameItem ParseXmlMetaData(byte[] data)
		{
			var result = new SavegameItem();
			using (var stream = new MemoryStream(data))
			using (var reader = XmlReader.Create(stream))
			{
				string lastName = string.Empty;
				// Stops at the assets element so the possibly large property tree is never scanned
				// here; anything written after it would be missed, which is why ToXml imports
				// assets last.
				while (reader.Read())
				{
					// A text node has an empty Name, so lastName still holds the previous element;
					// text directly after the screenshot start tag is its Base64 payload.
					if (reader.NodeType == XmlNodeType.Text && lastName == "screenshot")
					{
						result.Screenshot = System.Convert.FromBase64String(reader.Value);
					}

					if (reader.Name == "savegame")
					{
						result.Name = reader.GetAttribute("name");

						long ticks;
						// playedTime holds TimeSpan ticks of 100 ns each, so 36000000000 is one
						// hour; a missing or malformed value gives zero.
						if (long.TryParse(reader.GetAttribute("playedTime"), out ticks))
						{
							result.PlayedTime = System.TimeSpan.FromTicks(ticks);
						}
						else
						{
							result.PlayedTime = new System.TimeSpan(0);
						}
						result.Version = reader.GetAttribute("gameVersion");
					}
					if (reader.Name == "context")
					{
						result._currentContextIds.Add(reader.GetAttribute("assetId"));
					}
					if (reader.Name == "activePlayer")
					{
						result._activePlayerId = reader.GetAttribute("assetId");
					}
					if (reader.Name == "activeCamera")
					{
						result.ActiveCameraId = reader.GetAttribute("cameraId");
					}
					if (reader.Name == "assets")
					{
						break;
					}
					lastName = reader.Name;
				}
			}
			return result;
		}

		public void FillWithCurrentState()
		{
			var game = ServiceLocator.GetService<IGameControl>();
			var modSerializer = ServiceLocator.GetService<IAssetModificationsSerializer>();
			var assetSerializer = ServiceLocator.GetService<IXmlAssetSerializer>();

			this.PlayedTime = game.PlayedTime;

            this.Screenshot = ScreenshotUtil.CaptureScreenshot(0.25f);

			this.Version = game.GameVersion;

			// Cleared first so repeated captures do not accumulate context IDs.
			this._currentContextIds.Clear();
			foreach (var current in game.CurrentContexts)
			{
				this._currentContextIds.Add(current.GetAssetId());
			}

			this._activePlayerId = game.CurrentCharacter.GetAssetId();

			this.ActiveCameraId = game.CurrentCameraId;

			var modifiedProperties = modSerializer.CollectAllModifications();

			// Replaces any tree loaded earlier with one asset child per modified property set,
			// keyed by its owner's ID, in the shape Initialize reads back.
			this._modifiedProperties = new XmlHelper("assets");

			foreach (AssetProperties prop in modifiedProperties)
			{
				var node = this._modifiedProperties.CreateChildNode("asset");
				node.SetAttribute("assetId", prop.Owner.Id);
				assetSerializer.SerializeProperties(node, prop);
			}
		}

		public XmlHelper ToXml()
		{
			var xml = new XmlHelper("savegame");
			xml.SetAttribute("name", this.Name);
			xml.SetAttribute("playedTime", this.PlayedTime.Ticks);
			xml.SetAttribute("gameVersion", this.Version);

			// Convert.ToBase64String throws on a null array, so Screenshot must already be set by
			// parsing or by FillWithCurrentState.
			xml.GetOrCreateChildNode("screenshot").SetText(System.Convert.ToBase64String(this.Screenshot));

			// The contexts element is created with the first context, so an empty list writes no
			// contexts element.
			foreach (string id in this._currentContextIds)
			{
				var node = xml.GetOrCreateChildNode("contexts").CreateChildNode("context");
				node.SetAttribute("assetId", id);
			}
			{
				var node = xml.CreateChildNode("activePlayer");
				node.SetAttribute("assetId", this._activePlayerId);
			}
			{
				var node = xml.CreateChildNode("activeCamera");
				node.SetAttribute("cameraId", this.ActiveCameraId);
			}
			// Imported last so the header parser reaches every other element before it breaks at
			// assets.
			xml.ImportElement(this._modifiedProperties.Elelemt);

			return xml;
		}
	}
}
