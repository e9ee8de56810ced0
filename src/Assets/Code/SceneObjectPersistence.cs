/*
 * Persists a scene object's runtime state as named entries in the custom-data component of its
 * logic asset, and reapplies that state through RestoreAll. The state covers local rotations,
 * attachment, IK hand poses, pending movement, obstacle radius and movement overrides. Every read
 * and write goes through Store, Restore, Remove and HasData. These become no-ops or return the
 * fallback when the object has no logic asset. Vectors and quaternions are split into one float
 * entry per component. Transforms are saved as an owning asset id plus a node name and are
 * resolved again through the scene object map on restore.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Sequence.Enums;
using RootMotion.FinalIK;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code
{
    public class SceneObjectPersistance
    {
        private SceneObjectIdentifier _identifier;
        private CharacterIkController _ikController;
        private CharacterMovementController _movementController;
        private IAssetCustomDataComponent _customData;


        /// <summary>
        /// The movement and IK controllers may be absent, so each restore checks them. Custom data
        /// is created only when a logic asset exists; otherwise it stays null and nothing is
        /// persisted.
        /// </summary>
        public SceneObjectPersistance(SceneObjectIdentifier ident)
        {
            _identifier = ident;
            _ikController = ident.GetComponent<CharacterIkController>();
            _movementController = ident.GetComponent<CharacterMovementController>();
            if (ident.LogicAsset != null)
            {
                _customData = ident.LogicAsset.GetOrCreateComponent<IAssetCustomDataComponent>();
            }
        }


        /// <summary>
        /// Attachment, obstacle radius and movement restriction are applied even when nothing was
        /// stored. An untouched object therefore gets AttachTo with null arguments, a radius of -1,
        /// the zero MoveType and a max speed of 1.
        /// </summary>
        public void RestoreAll()
        {
            RestoreRotations();
            RestoreAttachment();
            RestoreIkPose();
            RestoreMovement();
            RestoreObstacleRadius();
            RestoreMovementRestriction();
        }

        public void SetAsInvisibleAttachment()
        {
            Store("visibleAsAttachment", false);
        }

        public bool IsInvisibleAttachment()
        {
            // True only when the entry exists and holds false. A missing entry and a stored true
            // both yield false, so a cleared object and an untouched one read the same.
            return HasData("visibleAsAttachment") && !Restore("visibleAsAttachment", false);
        }

        public void ClearInvisibleAttachment()
        {
            Remove("visibleAsAttachment");
        }

        public void StoreLocalRotation(Quaternion rotation)
        {
            StoreQuaternion("localRotation", rotation);
        }

        public void StoreSubobjectLocalRotation(string subobjectName, Quaternion rotation)
        {
            // An empty name is refused because RestoreRotations skips unnamed subobjects, so such
            // an entry could never be read back.
            if (string.IsNullOrEmpty(subobjectName))
            {
                Debug.LogWarning("subobjectName not specified in StoreSubobjectLocalRotation. Please use StoreLocalRotation if you want to store rotation of scene object itself");
                return;
            }
            StoreQuaternion(subobjectName + ".localRotation", rotation);
        }

        public void RestoreRotations()
        {
            if (_customData == null) return;
            // Only the .x entry is checked because StoreQuaternion writes all four components
            // together; any missing component would fall back to 0, or to 1 for w.
            if (_customData.HasData("localRotation.x"))
            {
                _identifier.transform.localRotation = RestoreQuaternion("localRotation");
            }
            foreach (var subobject in _identifier.SubObjects)
            {
                if (string.IsNullOrEmpty(subobject.Name))
                {
                    continue;
                }
                // Keys follow StoreSubobjectLocalRotation, so a subobject named Arm reads
                // Arm.localRotation.x through Arm.localRotation.w.
                if (_customData.HasData(subobject.Name + ".localRotation.x"))
                {
                    subobject.Transform.localRotation = RestoreQuaternion(subobject.Name + ".localRotation");
                }
            }
        }



        public void StoreObstacleRadius(float obstacleRadius)
        {
            Store("obstacle_radius", obstacleRadius);
        }

        public void RestoreObstacleRadius()
        {
            // -1 is used when no radius was stored, and it is still written to the controller.
            var stored = Restore("obstacle_radius", -1f);
            if (_movementController != null)
            {
                _movementController.ObstacleRadius = stored;
            }
        }



        internal void StoreMovementRestriction(MoveType usedMoveType, float maxSpeedNormalized)
        {
            Store("move_type", usedMoveType);
            Store("max_speed", maxSpeedNormalized);
        }

        private void RestoreMovementRestriction()
        {
            // Without stored entries, the Sequence-priority overrides are set to the zero MoveType
            // and a normalized max speed of 1.
            var moveType = Restore("move_type", default(MoveType));
            var maxSpeed = Restore("max_speed", 1f);
            if (_movementController != null)
            {
                _movementController.SetMoveTypeOverride(CharacterMovementController.OverridePriority.Sequence, moveType);
                _movementController.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Sequence, maxSpeed);
            }
        }



        public void StoreAttachment(Transform target, string offsetTag = null, Transform attachmentSource = null)
        {
            StoreTransform("attachment_target", target);
            Store("attachment_offset_tag", offsetTag);
            StoreTransform("attachment_source", attachmentSource);
        }

        private void RestoreAttachment()
        {
            var target = RestoreTransform("attachment_target");
            var offsetTag = Restore("attachment_offset_tag", (string)null);
            var attachmentSource = RestoreTransform("attachment_source");
            // Targets that are unset or can't be resolved come back null and are still passed to
            // AttachTo.
            _identifier.AttachTo(target, offsetTag, attachmentSource);
        }



        public void StoreIkPose(FullBodyBipedEffector effector, string targetPose)
        {
            // Only the two hand effectors are persisted; any other effector is ignored without a
            // warning.
            if (effector == FullBodyBipedEffector.LeftHand)
            {
                Store("ik_left_hand", targetPose);
            }
            else if (effector == FullBodyBipedEffector.RightHand)
            {
                Store("ik_right_hand", targetPose);
            }
        }

        private void RestoreIkPose()
        {
            if (_ikController != null)
            {
                // A hand with no stored pose is passed a null pose name.
                var leftHand = Restore("ik_left_hand", (string)null);
                var rightHand = Restore("ik_right_hand", (string)null);
                _ikController.MoveToPose(FullBodyBipedEffector.LeftHand, leftHand, 0);
                _ikController.MoveToPose(FullBodyBipedEffector.RightHand, rightHand, 0);
            }
        }


        public void StoreMovement(Vector3 point, Quaternion direction, bool allowLeaveNavMesh, string tag)
        {
            // The movement_set flag gates RestoreMovement. ClearMovement sets the flag to false
            // instead of removing it, so a cleared movement is skipped on restore.
            Store("movement_set", true);
            StoreVector("movement_point", point);
            StoreQuaternion("movement_dir", direction);
            Store("movement_nm", allowLeaveNavMesh);
            Store("movement_tag", tag);
        }

        public void ClearMovement()
        {
            Store("movement_set", false);
            Remove("movement_point");
            Remove("movement_dir");
            Remove("movement_nm");
            Remove("movement_tag");
        }

        private void RestoreMovement()
        {
            if (_movementController != null && Restore("movement_set", false))
            {
                var point = RestoreVector("movement_point");
                var dir = RestoreQuaternion("movement_dir");
                var allowLeaveNavMesh = Restore("movement_nm", false);
                var tag = Restore("movement_tag", (string)null);
                _movementController.MoveTo(point, dir, null, allowLeaveNavMesh, tag);
            }
        }


        private void Store<T>(string name, T value)
        {
            if (_customData != null)
            {
                _customData.SetData(name, value);
            }
        }

        /// <summary>
        /// With custom data present, the fallback is handed to GetData. Without it, the fallback is
        /// returned directly, so every restore on an object without a logic asset yields its
        /// default.
        /// </summary>
        private T Restore<T>(string name, T @default = default(T))
        {
            if (_customData != null)
            {
                return _customData.GetData(name, @default);
            }
            return @default;
        }

        private void Remove(string name)
        {
            if (_customData != null)
            {
                _customData.RemoveData(name);
            }
        }

        private bool HasData(string name)
        {
            if (_customData != null)
            {
                return _customData.HasData(name);
            }
            return false;
        }


        /// <summary>
        /// Saves the transform as the AssetId of the nearest SceneObjectIdentifier on it or its
        /// parents, plus the transform's own name. For example, a node Hand under object A stores
        /// attachment_target_assetId = A and attachment_target_node = Hand. A null transform, or
        /// one outside any scene object, stores empty strings, which RestoreTransform treats as no
        /// target.
        /// </summary>
        private void StoreTransform(string name, Transform transform)
        {
            if (transform != null)
            {
                var sceneObjectIdentifier = transform.GetComponentInParent<SceneObjectIdentifier>();
                if (sceneObjectIdentifier != null)
                {
                    Store(name + "_assetId", sceneObjectIdentifier.AssetId);
                    Store(name + "_node", transform.name);
                    return;
                }
            }
            Store(name + "_assetId", string.Empty);
            Store(name + "_node", string.Empty);
        }


        private Transform RestoreTransform(string name)
        {
            var assetId = Restore(name + "_assetId", (string)null);
            var nodeName = Restore(name + "_node", (string)null);
            // Only a non-empty asset id is looked up; an id with no live representation in the
            // scene object map also yields null.
            if (!string.IsNullOrEmpty(assetId))
            {
                var sceneObjectIdentifier = ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation(assetId);
                if (sceneObjectIdentifier != null)
                {
                    return sceneObjectIdentifier.transform.GetByName(nodeName, false);
                }
            }
            return null;
        }


        private void StoreVector(string name, Vector3 vector)
        {
            Store(name + ".x", vector.x);
            Store(name + ".y", vector.y);
            Store(name + ".z", vector.z);
        }

        private Vector3 RestoreVector(string name)
        {
            // Missing components fall back to 0, so an absent vector restores as the origin.
            var x = Restore(name + ".x", 0f);
            var y = Restore(name + ".y", 0f);
            var z = Restore(name + ".z", 0f);
            return new Vector3(x, y, z);
        }

        private void StoreQuaternion(string name, Quaternion quaternion)
        {
            Store(name + ".x", quaternion.x);
            Store(name + ".y", quaternion.y);
            Store(name + ".z", quaternion.z);
            Store(name + ".w", quaternion.w);
        }

        private Quaternion RestoreQuaternion(string name)
        {
            var x = Restore(name + ".x", 0f);
            var y = Restore(name + ".y", 0f);
            var z = Restore(name + ".z", 0f);
            // w falls back to 1, so a quaternion with no stored entries restores as the identity
            // (0, 0, 0, 1) rather than an all-zero quaternion.
            var w = Restore(name + ".w", 1f);
            return new Quaternion(x, y, z, w);
        }
    }
}
