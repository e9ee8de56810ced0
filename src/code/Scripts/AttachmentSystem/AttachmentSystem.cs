/*
 * Listens on the message bus for animation events and acts on the event entity's Type property.
 * Depending on it, the system attaches a scene object to another, detaches it, shows or hides it,
 * or sends it a message. Each handler first resolves a source alias: an OverrideSourceID is used
 * as the alias directly, otherwise SourceID is looked up in the entity database. The alias is then
 * found in the scene object map, and any failed lookup logs an error and ends that event with no
 * change. Events with any other Type are ignored.
 */
using GalsaNia.Animations.Entities;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using UnityEngine;
using Entity = GalsaNia.Animations.Entity;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AttachmentSystem
{
    [InstantiateOnLoad]
    public class AttachmentSystem : IAttachmentSystem
    {
        private IEntityDatabase _entityDb;
        private ISceneObjectMap _sceneMap;

        public AttachmentSystem(IMessageBus bus, IEntityDatabase entityDb, ISceneObjectMap sceneMap)
        {
            _entityDb = entityDb;
            _sceneMap = sceneMap;

            // Because the subscription is made in the constructor, events are handled from
            // construction on.
            bus.Subscribe<AnimationEventMessage>(OnAnimationEvent);
        }

        private void OnAnimationEvent(AnimationEventMessage message)
        {
            // Comparisons are exact and case-sensitive. A missing Type reads as an empty string
            // and matches no handler.
            var type = message.AnimationEvent.EventEntity.GetStringProperty("Type", string.Empty);
            if (type == "attachment")
            {
                HandleAttachEvent(message.AnimationEvent.EventEntity);
            }
            if (type == "detachment")
            {
                HandleDetatchEvent(message.AnimationEvent.EventEntity);
            }

            if (type == "visibility")
            {
                HandleVisibilityEvent(message.AnimationEvent.EventEntity);
            }

            if (type == "sceneobjectmessage")
            {
                HandleSceneObjectMessageEvent(message.AnimationEvent.EventEntity);
            }
        }

        private void HandleAttachEvent(Entity eventEntity)
        {
            string sourceId, sourceName;
            // With an override, the id is only the marker *OVERRIDE* for log messages, and the
            // override text itself is the scene alias.
            if (!string.IsNullOrEmpty(eventEntity.GetStringProperty("OverrideSourceID", string.Empty)))
            {
                sourceId = "*OVERRIDE*";
                sourceName = eventEntity.GetStringProperty("OverrideSourceID", string.Empty);
            }
            else
            {
                sourceId = eventEntity.GetStringProperty("SourceID", string.Empty);
                sourceName = _entityDb.GetNameById(sourceId);
            }

            int sourceNodeId;
            var sourceNodeName = string.Empty;
            // A node id that is missing, non-numeric, zero or negative means no node, so the
            // object's root transform is used. For example, TargetNode "0" attaches to the target
            // object itself.
            if (int.TryParse(eventEntity.GetStringProperty("SourceNode", string.Empty), out sourceNodeId) && sourceNodeId > 0)
            {
                sourceNodeName = _entityDb.GetNameById(sourceNodeId);
            }

            var targetId = eventEntity.GetStringProperty("TargetID", string.Empty);
            var targetName = _entityDb.GetNameById(targetId);

            int targetNodeId;
            var targetNodeName = string.Empty;
            if (int.TryParse(eventEntity.GetStringProperty("TargetNode", string.Empty), out targetNodeId) && targetNodeId > 0)
            {
                targetNodeName = _entityDb.GetNameById(targetNodeId);
            }

            // Lookups run in the order target, target node, source, source node. The first failure
            // aborts, so the log names which piece was missing.
            var target = _sceneMap.GetAssetByAlias(targetName);
            if (target == null)
            {
                Debug.LogError("Attachment could not be made. You tried to attach "+ sourceName +" ("+ sourceId +") :"+ sourceNodeName +" (" +sourceNodeId +") to "+ targetName +" ("+ targetId +"):"+ targetNodeName + " ("+ targetNodeId +") but AttachTarget " +targetName +" could not be found");
                return;
            }

            // An empty node name means the root transform. Otherwise the transform comes from
            // GetByName, and a null result aborts.
            Transform newTargetSource = string.IsNullOrEmpty(targetNodeName) ? target.transform : target.transform.GetByName(targetNodeName);
            if (newTargetSource == null)
            {
                Debug.LogError("Attachment could not be made. You tried to attach " + sourceName + " (" + sourceId + ") :" + sourceNodeName + " (" + sourceNodeId + ") to " + targetName + " (" + targetId + "):" + targetNodeName + " (" + targetNodeId + ") but AttachTargetBone " + targetNodeName + " could not be found in " +targetName);
                return;
            }

            var source = _sceneMap.GetAssetByAlias(sourceName);
            if (source == null)
            {
                Debug.LogError("Attachment could not be made. You tried to attach " + sourceName + " (" + sourceId + ") :" + sourceNodeName + " (" + sourceNodeId + ") to " + targetName + " (" + targetId + "):" + targetNodeName + " (" + targetNodeId + ") but AttachSource " + sourceName + " could not be found");
                return;
            }

            Transform newSourceTargetSource = string.IsNullOrEmpty(sourceNodeName) ? source.transform : source.transform.GetByName(sourceNodeName);
            if (newSourceTargetSource == null)
            {
                Debug.LogError("Attachment could not be made. You tried to attach " + sourceName + " (" + sourceId + ") :" + sourceNodeName + " (" + sourceNodeId + ") to " + targetName + " (" + targetId + "):" + targetNodeName + " (" + targetNodeId + ") but SourceTargetBone " + sourceNodeName + " could not be found in " + sourceName);
                return;
            }

            // Reached only when all four lookups succeeded, and a success is logged with every
            // name and id.
            source.AttachTo(newTargetSource, null, newSourceTargetSource);
            Debug.Log("Attachment made: " + sourceName + " (" + sourceId + ") :" + sourceNodeName + " (" + sourceNodeId + ") to " + targetName + " (" + targetId + "):" + targetNodeName + " (" + targetNodeId + ")");
        }

        private void HandleDetatchEvent(Entity eventEntity)
        {
            string sourceId, sourceName;
            if (!string.IsNullOrEmpty(eventEntity.GetStringProperty("OverrideSourceID", string.Empty)))
            {
                sourceId = "*OVERRIDE*";
                sourceName = eventEntity.GetStringProperty("OverrideSourceID", string.Empty);
            }
            else
            {
                sourceId = eventEntity.GetStringProperty("SourceID", string.Empty);
                sourceName = _entityDb.GetNameById(sourceId);
            }

            var sceneMap = ServiceLocator.GetService<ISceneObjectMap>();
            var source = sceneMap.GetAssetByAlias(sourceName);
            if (source == null)
            {
                Debug.LogError("Detachment could not be made. You tried to detatch " + sourceName + " (" + sourceId +") but it could not be found!");
                return;
            }

            // Detaching is done by calling AttachTo with null for every argument.
            source.AttachTo(null, null, null);
        }

        private void HandleVisibilityEvent(Entity eventEntity)
        {
            string sourceId, sourceName;
            if (!string.IsNullOrEmpty(eventEntity.GetStringProperty("OverrideSourceID", string.Empty)))
            {
                sourceId = "*OVERRIDE*";
                sourceName = eventEntity.GetStringProperty("OverrideSourceID", string.Empty);
            }
            else
            {
                sourceId = eventEntity.GetStringProperty("SourceID", string.Empty);
                sourceName = _entityDb.GetNameById(sourceId);
            }

            // A missing IsVisible property reads as false, so the object is hidden.
            var isVisible = eventEntity.GetBoolProperty("IsVisible", false);

            var source = _sceneMap.GetAssetByAlias(sourceName);
            if (source == null)
            {
                Debug.LogError("Visibility could not bne made. You tried to set " + sourceName + "(" + sourceId +") to " + isVisible + " but it could not be found");
                return;
            }

            source.SetVisible(isVisible);
        }

        private void HandleSceneObjectMessageEvent(Entity eventEntity)
        {
            string sourceId, sourceName;
            if (!string.IsNullOrEmpty(eventEntity.GetStringProperty("OverrideSourceID", string.Empty)))
            {
                sourceId = "*OVERRIDE*";
                sourceName = eventEntity.GetStringProperty("OverrideSourceID", string.Empty);
            }
            else
            {
                sourceId = eventEntity.GetStringProperty("SourceID", string.Empty);
                sourceName = _entityDb.GetNameById(sourceId);
            }

            // A missing MessageValue gives an empty string, which is still sent.
            var message = eventEntity.GetStringProperty("MessageValue", string.Empty);

            var source = _sceneMap.GetAssetByAlias(sourceName);
            if (source == null)
            {
                Debug.LogError("SceneObjectMessage could not bne made. You tried to send to " + sourceName + "(" + sourceId +") message: '"+ message + "' but it could not be found");
                return;
            }

            source.SendSceneObjectMessage(message);
        }
    }
}
