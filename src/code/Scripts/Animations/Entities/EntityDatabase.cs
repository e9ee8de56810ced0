/*
 * Keeps entity definitions, read from text assets, in a dictionary keyed by id, and answers
 * lookups by id, by name and by owner. Initialize parses the global ContainerNodes asset on the
 * main thread and blocks until that job finishes. Each package load request adds a post action
 * that parses that package's text assets, skipping assets it has already parsed. ParseTextAsset
 * chooses XML or JSON parsing from the text's first character, and both parsers write into the
 * same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.Animations.Entities
{
    [InstantiateOnLoad]
    public class EntityDatabase : IEntityDatabase, IInitializable
    {
        private readonly Dictionary<int, Entity> _entities = new Dictionary<int, Entity>();

        private IResourcePackageManager _packageManager;

        private HashSet<string> _parsedFiles = new HashSet<string>();

        public EntityDatabase(IMessageBus bus, IResourcePackageManager packageManager)
        {
            _packageManager = packageManager;
            // Subscribing in the constructor means package loads requested after construction get
            // their assets parsed, whether or not Initialize has run.
            bus.Subscribe<ResourcePackageLoadRequestedMessage>(OnPackageLoadRequested);
        }

        public bool IsInitialized { get; private set; }

        public bool MayInitialize => _packageManager.IsInitialized;

        public void Initialize()
        {
            // WaitOne blocks the calling thread until the main-thread job ends, so IsInitialized
            // becomes true only after ContainerNodes has been parsed or the warning has been
            // logged.
            ServiceLocator.GetService<IJobSystem>().RunInMainThread(() =>
            {
                var containerNodes = _packageManager.GetGlobalAsset<TextAsset>("ContainerNodes");
                if (containerNodes != null)
                {
                    this.ParseTextAsset(containerNodes);
                }
                else
                {
                    Debug.LogWarning("Unable to load ContainerNodes. Make sure container nodes are added as a global asset");
                }
            }).WaitOne();

            IsInitialized = true;
        }

        private void OnPackageLoadRequested(ResourcePackageLoadRequestedMessage obj)
        {
            obj.Operation.AddPostAction(() => ParseFilesInPackage(obj.PackageName));
        }

        private void ParseFilesInPackage(string packageName)
        {
            var files = _packageManager.GetAssets<TextAsset>(packageName);
            foreach (var file in files)
            {
                // With package "Base" and asset "Items" the key is "Base_Items". A later load of
                // the same package skips that asset, while an asset of the same name in another
                // package is still parsed. The key is recorded only after parsing returns.
                string assetId = packageName + "_" + file.name;
                if (_parsedFiles.Contains(assetId))
                {
                    continue;
                }
                ParseTextAsset(file);
                _parsedFiles.Add(assetId);
            }
        }

        public void ParseTextAsset(TextAsset textAsset)
        {
            // Only the first character decides. Text starting with '<' goes to the XML parser and
            // '[' or '{' to the JSON parser. Empty text, or text starting with anything else,
            // including whitespace, is ignored without a message.
            var data = textAsset.text.Length > 0 ? textAsset.text.Substring(0, 1) : string.Empty;
            if (data == "<")
            {
                this.ParseXML(textAsset.text);
            }
            else if (data == "[" || data == "{")
            {
                this.ParseJSON(textAsset.text);
            }
        }

        private void ParseJSON(string json)
        {
            var import = JsonUtility.FromJson<EntityImport>(json);
            var entities = import.Entities;
            foreach (Entity entity in entities)
            {
                // Type and SystemName are filled from the JSON fields, because lookups such as
                // GetChildEntitiesOfType filter on Type.
                entity.Type = entity.RootTemplateName;
                entity.SystemName = entity.Name;
                // An Owner property holding the first referenced id is appended, which is what
                // GetChildEntitiesOfType matches against.
                if (entity.Referencing != null && entity.Referencing.Length > 0)
                {
                    var props = new List<Property>(entity.Properties);
                    props.Add(new Property()
                    {
                        Name = "Owner",
                        Type = "EntityReference",
                        Value = entity.Referencing == null ? "0" : entity.Referencing.FirstOrDefault() + ""
                    });

                    entity.Properties = props.ToArray();
                }

                // The indexer replaces an earlier entity with the same id instead of throwing.
                this._entities[entity.Id] = entity;
            }
        }

        public void ParseXML(string xml)
        {
            Entity mainEntity;
            Entity packageEntity;

            // EntityParser fills _entities itself, and the main and package entities it returns
            // are discarded.
            EntityParser.Parse(xml, _entities, out mainEntity, out packageEntity);
        }

        public void ParseXMLAsync(TextAsset[] xmls)
        {
            // The texts are read on the calling thread. The worker then runs each ParseXML on the
            // main thread and waits for it, so files are parsed one at a time in array order
            // without blocking the caller.
            Thread thread = new Thread(DoWork);
            thread.Start(xmls.Select(txt => txt.text).ToArray());
        }

        private void DoWork(object data)
        {
            var xmlResources = data as string[];
            foreach (string txt in xmlResources)
                ServiceLocator.GetService<IJobSystem>().RunInMainThread(() => ParseXML(txt)).WaitOne();
        }

        /// <summary>
        /// gets the entity with the given id or null if it is unknown
        /// </summary>
        public Entity GetEntityById(int id)
        {
            if (_entities.ContainsKey(id)) return _entities[id];
            return null;
        }

        /// <summary>
        /// gets the name of an entity by id
        /// </summary>
        public string GetNameById(int id)
        {
            Entity entity = this.GetEntityById(id);
            if (entity != null && entity.HasProperty("Name")) return entity.GetStringProperty("Name", "*UNKNOWN*");
            return "*UNKNOWN*";
        }

        /// <summary>
        /// gets the name of an entity by id
        /// </summary>
        public string GetNameById(string id)
        {
            int intId;
            // A non-numeric id such as "abc" yields "*UNKNOWN*" instead of throwing.
            if (int.TryParse(id, out intId))
            {
                return this.GetNameById(intId);
            }
            return "*UNKNOWN*";
        }

        /// <summary>
        /// gets a specific type of the child entities of passed entity
        /// </summary>
        public IEnumerable<Entity> GetChildEntitiesOfType(int id, string type)
        {
            // Each enumeration scans every entity, and the lazy iterator runs only when the result
            // is enumerated.
            foreach (Entity val in _entities.Values)
            {
                if (val.Type == type && val.GetIntProperty("Owner") == id)
                {
                    yield return val;
                }
            }
        }

        public IEnumerable<Entity> GetAllEntities()
        {
            // This is the dictionary's own value view, so it also shows entities parsed later.
            return _entities.Values;
        }
    }
}
