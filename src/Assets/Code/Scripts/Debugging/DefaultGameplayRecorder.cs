/*
 * Keeps a newest-first log of gameplay interactions, and each entry holds enough state to restart
 * the game from that point. The constructor subscribes to the message bus. Every asset interaction
 * captures the current contexts, character, camera and all collected asset modifications, and
 * every debug snapshot writes the log as gameplay.rec into the snapshot folder. Export turns the
 * log into XML and stores it as one zip entry named data, and Import reads that entry back and
 * rebuilds the list. RevertTo passes a record to the game control, which starts the game with it
 * as a snapshot whose Initialize applies the stored modifications.
 */
using Assets.Code.Scripts.DebugView;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Assets.Serialization;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;


namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging
{
    [InstantiateOnLoad]
    public class DefaultGameplayRecorder : IGameplayRecorder
    {
        /// <summary>
        /// The bus is used here only to subscribe; the other three services are kept for recording,
        /// exporting and reverting.
        /// </summary>
        public DefaultGameplayRecorder(IMessageBus bus, IAssetModificationsSerializer modifications,
            IGameControl control, IXmlAssetSerializer xmlSerializer)
        {
            _modifications = modifications;
            _control = control;
            _xmlSerializer = xmlSerializer;
            bus.Subscribe<AssetInteractedMessage>(OnAssetInteracted);
            bus.Subscribe<DebugSnapshotCreatedMessage>(OnSnapshotCreated);
        }

        private void OnSnapshotCreated(DebugSnapshotCreatedMessage obj)
        {
            // The log is written next to the other snapshot data, in the folder named by the
            // message.
            Export(Path.Combine(obj.TargetDir, "gameplay.rec"));
        }


        /// <summary>
        /// Yields entries in the internal list's order, which is newest first because interactions
        /// are inserted at index 0; each entry is yielded as the interface type.
        /// </summary>
        public IEnumerable<IGameplayRecord> Records
        {
            get
            {
                foreach (DefaultGameplayRecord record in _records)
                {
                    yield return record;
                }
            }
        }

        public void Export(String filename)
        {
            XmlHelper doc = new XmlHelper("records");
            foreach (DefaultGameplayRecord record in _records)
            {
                // One record element is written per entry in list order, so the file is newest
                // first as well.
                XmlHelper recordNode = doc.CreateChildNode("record");
                recordNode.SetAttribute("assetId", record.AssetId);
                recordNode.SetAttribute("interaction", record.Interaction);
                // ToBinary keeps both the ticks and the DateTimeKind, so Import can restore the
                // exact value with FromBinary.
                recordNode.SetAttribute("time", record.Time.ToBinary());
                foreach (IContextProvider context in record.CurrentContexts)
                {
                    // GetOrCreateChildNode reuses one contexts element per record, so each context
                    // becomes a sibling context element under it; a record with no contexts gets
                    // no contexts element.
                    recordNode.GetOrCreateChildNode("contexts").CreateChildNode("context").SetAttribute("assetId", context.GetAssetId());
                }
                // Only the id behind the active player reference is stored, and Import rebuilds
                // the reference from that id.
                recordNode.GetOrCreateChildNode("activePlayer").SetAttribute("assetId", record.ActivePlayer.AssetId);
                recordNode.GetOrCreateChildNode("activeCamera").SetAttribute("cameraId", record.ActiveCameraId);
                foreach (AssetProperties mod in record.Modifications)
                {
                    XmlHelper modNode = recordNode.GetOrCreateChildNode("modifications").CreateChildNode("modification");
                    modNode.SetAttribute("assetId", mod.Owner.Id);
                    // The serializer writes the property values onto the element that already
                    // carries the owner id, so Import reads the id first and then deserializes the
                    // same element.
                    _xmlSerializer.SerializeProperties(modNode, mod);
                }
            }

            // zip
            MemoryStream ms = new MemoryStream();
            doc.Document.Save(ms);
            // MemoryStream.ToArray still returns the bytes after Close, so the saved XML can
            // become the zip entry's content.
            ms.Close();
            var zipFile = new Ionic.Zip.ZipFile();
            zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
            zipFile.AddEntry("data", ms.ToArray());
            zipFile.Save(filename);
        }

        public void Import(String filename)
        {
            // Import replaces the current log; it does not append to it.
            _records.Clear();
            MemoryStream ms = new MemoryStream();
            var zipFile = new Ionic.Zip.ZipFile(filename);
            // The archive must contain an entry named data, as Export writes it.
            zipFile["data"].Extract(ms);
            ms.Close();
            var data = ms.ToArray();
            string str = Encoding.UTF8.GetString(data);
            XmlHelper doc = XmlHelper.FromString(str);
            foreach (XmlHelper recordNode in doc.GetChildNodes("record"))
            {
                string assetId = recordNode.GetAttribute("assetId", String.Empty);
                string interaction = recordNode.GetAttribute("interaction", String.Empty);
                // A missing time attribute falls back to 0, which FromBinary turns into the
                // zero-tick DateTime.
                DateTime time = DateTime.FromBinary(recordNode.GetAttribute<long>("time", 0));
                List<IContextProvider> ctxs = new List<IContextProvider>();
                foreach (XmlHelper contextNode in recordNode.GetChildNodes("contexts/context"))
                {
                    IContextProvider provider =
                        ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>(contextNode.GetAttribute("assetId", String.Empty));
                    // Contexts whose asset id is not found in the pool are dropped, so a reloaded
                    // record can have fewer contexts than were recorded.
                    if (provider != null)
                    {
                        ctxs.Add(provider);
                    }
                }
                AssetRef<IContextReciever> player = new AssetRef<IContextReciever>(recordNode.GetChildNode("activePlayer").GetAttribute("assetId", String.Empty));
                string cameraId = recordNode.GetChildNode("activeCamera").GetAttribute("cameraId", String.Empty);
                List<AssetProperties> mods = new List<AssetProperties>();
                foreach (XmlHelper modNode in recordNode.GetChildNodes("modifications/modification"))
                {
                    string assetModid = modNode.GetAttribute("assetId", String.Empty);
                    Asset asset = ServiceLocator.GetService<AssetPool>().GetAssetById(assetModid);
                    // Modifications for assets that are not in the pool are still kept, on a
                    // temporary asset created with that id, so no stored property set is lost.
                    if (asset == null)
                    {
                        asset = ServiceLocator.GetService<AssetPool>().CreateTemporaryAsset(assetModid);
                    }
                    AssetProperties prop = new AssetProperties(asset);
                    _xmlSerializer.DeserializeProperties(modNode, prop);
                    mods.Add(prop);
                }
                // Appending in file order keeps the newest-first order that Export wrote.
                _records.Add(new DefaultGameplayRecord
                {
                    AssetId = assetId,
                    Interaction = interaction,
                    Time = time,
                    CurrentContexts = ctxs,
                    ActivePlayer = player,
                    ActiveCameraId = cameraId,
                    Modifications = mods
                });
            }
        }

        public void RevertTo(IGameplayRecord record)
        {
            // Only records of this recorder's own type can be reverted; any other IGameplayRecord
            // is ignored.
            var asRecord = record as DefaultGameplayRecord;
            if (asRecord != null)
            {
                // The record itself serves as the snapshot, because it implements IGameSnapshot
                // and its Initialize copies the stored modifications back onto the assets.
                _control.StartGame(asRecord);
            }
        }

        private void OnAssetInteracted(AssetInteractedMessage msg)
        {
            // Inserting at index 0 keeps the newest interaction first in Records, in Export and in
            // the debug list. ToList fixes which contexts and modifications belong to the record
            // at this moment, though the items themselves are not cloned here.
            _records.Insert(0, new DefaultGameplayRecord
            {
                AssetId = msg.AssetId,
                Interaction = msg.InteractionMode,
                Time = DateTime.Now,
                CurrentContexts = _control.CurrentContexts.ToList(),
                ActivePlayer = new AssetRef<IContextReciever>(_control.CurrentCharacter.GetAssetId()),
                ActiveCameraId = _control.CurrentCameraId,
                Modifications = _modifications.CollectAllModifications().ToList()
            });
        }

        #region snapshot

        /// <summary>
        /// A record also serves as a game snapshot, so the game control can start from it the same
        /// way it starts from a savegame.
        /// </summary>
        public class DefaultGameplayRecord : IGameplayRecord, IGameSnapshot
        {
            public string AssetId { get; set; }
            public string Interaction { get; set; }
            public DateTime Time { get; set; }
            public AssetRef<IContextReciever> ActivePlayer { get; set; }
            public String ActiveCameraId { get; set; }
            #region IGameSnapshot implementation
            /// <summary>
            /// Always reports the savegame tag.
            /// </summary>
            public string ContextTag
            {
                get { return "savegame"; }
            }

            public IEnumerable<IContextProvider> CurrentContexts { get; set; }

            public List<AssetProperties> Modifications { get; set; }
            #endregion IGameSnapshot implementation
            public string Message
            {
                // Used as the debug list label. For example, a record for asset door with
                // interaction Use reads as the short time, a tab, then door (Use).
                get { return Time.ToShortTimeString() + "\t" + AssetId + " (" + Interaction + ")"; }
            }

            public TimeSpan PlayedTime
            {
                // Always zero, because records do not track play time.
                get { return TimeSpan.FromSeconds(0); }
            }

            public void Initialize()
            {
                // Fetched through the service locator because the record holds no reference to the
                // recorder's serializer.
                IXmlAssetSerializer xmlSerializer = ServiceLocator.GetService<IXmlAssetSerializer>();
                foreach (AssetProperties prop in Modifications)
                {
                    // Each stored property set is written to a scratch element and then read back
                    // into its owner's live properties, so the XML serializer does the
                    // field-by-field copy.
                    XmlHelper node = new XmlHelper("prop");
                    xmlSerializer.SerializeProperties(node, prop);
                    xmlSerializer.DeserializeProperties(node, prop.Owner.Properties);
                }
            }

            public void Activate()
            {

            }
        }

        #endregion

        private IAssetModificationsSerializer _modifications;
        private IXmlAssetSerializer _xmlSerializer;
        private IGameControl _control;
        private List<DefaultGameplayRecord> _records = new List<DefaultGameplayRecord>();
    }
}
