/*
 * Links a Unity scene object to a logic asset and keeps the two in step. Initialize takes the
 * asset, finds its scene representation component, applies the stored visibility to this object
 * and its sub-objects, and creates the persistence state. Each LateUpdate updates any attachment,
 * pushes the transform's position and rotation into the representation, and restarts cloth
 * simulation when a cloth root bone jumps too far in one frame. SetVisible also reaches objects
 * attached to this one through the scene object map, and marks those already hidden so they stay
 * hidden when this object reappears. Tagged positions resolve named anchor transforms, falling
 * back to the object's own transform.
 */
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class SceneObjectIdentifier : MonoBehaviour
    {
        public Asset LogicAsset;
        /// <summary>
        /// Kept as is if set on the component; Initialize fills it from asset.Id only when it is
        /// null or empty.
        /// </summary>
        public string AssetId;
        public bool DefaultEnabled = true;

        public string AudioActctorName = string.Empty;

        /// <summary>
        /// Named child transforms whose visibility is toggled on their own; their state comes from
        /// the representation when one exists, otherwise from DefaultEnabled.
        /// </summary>
        public List<SubObject> SubObjects = new List<SubObject>();

        public List<TaggedPosition> TaggedPositions = new List<TaggedPosition>();

        private ISceneRepresentationComponent _representation;
        private SceneObjectPersistance _persistance;
        private SceneObjectAttachment _attachment;

        /// <summary>
        /// Starts false, so the first SetVisible(true) counts as a change and walks the attached
        /// objects.
        /// </summary>
        public bool IsVisible { get; private set; }

        public Vector3 InteractionPoint
        {
            get
            {
                return GetPositionByUsage(PositionUsage.InteractionPoint).position;
            }
        }

        /// <summary>
        /// Yields each space-separated actor name of the AutoAnimationController and then AssetId
        /// last, e.g. actorNames "a b" gives "a", "b", AssetId.
        /// </summary>
        public IEnumerable<string> ValidIds
        {
            get
            {
                var aac = GetComponent<AutoAnimationController>();
                if (aac != null && aac.actorNames != null)
                {
                    foreach (var actor in aac.actorNames.Split(' '))
                    {
                        yield return actor;
                    }
                }
                yield return AssetId;
            }
        }

        public SceneObjectPersistance Persistance { get { return _persistance; } }
        public ISceneRepresentationComponent Representation { get { return _representation; } }        

        /// <summary>
        /// Makes the visual state handler register only once, even if Initialize runs again.
        /// </summary>
        private bool _visualStateChangedRegisterd;
        

        private Dictionary<string, Transform> _taggedPositions = new Dictionary<string, Transform>();

        /// <summary>
        /// Largest per-frame move of a cloth root bone, in world units, that does not trigger a
        /// cloth reset.
        /// </summary>
        public float ClothResetThreshold = 0.2f;
        public bool DoClothReset = true;
        public enum PositionUsage
        {
            Custom,
            AttachmentSource,
            AttachmentTarget,
            IkAttachmentOffset,
            IkTargetOffset,
            InteractionPoint,
            VisionTracking
        }

        [Serializable]
        public class TaggedPosition
        {
            public PositionUsage Usage;
            public string Tag;
            public Transform Transform;
        }

        [Serializable]
        public class SubObject
        {
            public string Name;
            public Transform Transform;
            public bool DefaultEnabled = true;
        }

        private List<ClothWatcher> _clothRenderers = new List<ClothWatcher>();
        /// <summary>
        /// Records each Cloth that has a SkinnedMeshRenderer on the same object, with that
        /// renderer's root bone position as the baseline LateUpdate compares against.
        /// </summary>
        private void Awake()
        {
            foreach (var cloth in GetComponentsInChildren<Cloth>())
            {
                var renderer = cloth.GetComponent<SkinnedMeshRenderer>();
                if (renderer != null)
                {
                    _clothRenderers.Add(new ClothWatcher
                    {
                        Cloth = cloth.GetComponent<Cloth>(),
                        Renderer = renderer,
                        RootBone = renderer.rootBone,
                        LastPos = renderer.rootBone.position
                    });
                }
            }
        }

        private class ClothWatcher
        {
            public Cloth Cloth;
            public SkinnedMeshRenderer Renderer;
            public Transform RootBone;
            public Vector3 LastPos;
        }

        /// <summary>
        /// Must run before AttachTo, since AttachTo stores into the persistence object created
        /// here.
        /// </summary>
        internal void Initialize(Asset asset)
        {
            var aac = GetComponent<AutoAnimationController>();
            if (aac != null && !_visualStateChangedRegisterd)
            {
                aac.RegisterVisualStateChangedHandler(OnVisualStateChanged);
                _visualStateChangedRegisterd = true;
            }
            LogicAsset = asset;

            if (string.IsNullOrEmpty(AssetId))
            {
                AssetId = asset.Id;
            }

            if (LogicAsset != null)
            {
                _representation = LogicAsset.GetComponent<ISceneRepresentationComponent>();
            }

            if (_representation != null)
            {
                // Applies the representation's stored visibility, using DefaultEnabled when
                // nothing is stored.
                SetVisible(_representation.IsVisible(DefaultEnabled));

                // When shown, the sub-objects whose stored state is hidden are turned off again.
                if (_representation.IsVisible(DefaultEnabled))
                {
                    foreach (var subObject in GetSubObjects(false))
                    {
                        subObject.SetComponentsRecursive(false);
                    }
                }
            }

            // Created after visibility is applied; the broadcast then reaches components on this
            // object and its children, with no receiver required.
            _persistance = new SceneObjectPersistance(this);
            BroadcastMessage("SceneObjectIdentifierInitialized", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Returns the objects whose attachment target lies on this object or anywhere beneath it.
        /// </summary>
        private IEnumerable<SceneObjectIdentifier> GetAttachedObjects()
        {
            var scenemap = ServiceLocator.GetService<GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes.ISceneObjectMap>();
            return scenemap.GetAssetsWhere(x=>x.IsAttachedTo(this));
        }

        internal void SetVisible(bool value, bool persistant = true)
        {
            // Attached objects are only walked when the value changes; the assignment and the
            // component toggling below run on every call.
            if (IsVisible != value)
            {
                if (value)
                {
                    foreach (var attached in GetAttachedObjects())
                    {
                        // Attached objects marked invisible while this one was hidden are shown as
                        // invisible, and the mark is then cleared.
                        attached.SetVisible(!attached.Persistance.IsInvisibleAttachment(), persistant);
                        attached.Persistance.ClearInvisibleAttachment();                        
                    }
                }
                else
                {
                    foreach (var attached in GetAttachedObjects())
                    {
                        // Visible attachments are hidden with this object; ones already hidden get
                        // marked so the show branch keeps them hidden.
                        if (attached.IsVisible)
                        {
                            attached.SetVisible(false, persistant);
                        }
                        else
                        {
                            attached.Persistance.SetAsInvisibleAttachment();
                        }
                    }
                }
            }
            IsVisible = value;
            // When showing, the sub-objects whose state is hidden are passed along; when hiding,
            // null is passed.
            this.transform.SetComponentsRecursive(value, value ? GetSubObjects(false).ToArray() : null);
            // With persistant false the change affects the scene only and leaves the stored
            // visibility as it was.
            if (_representation != null && persistant)
            {
                _representation.Visible = value;
            }
        }
        internal void SendSceneObjectMessage(string msg)
        {
            foreach (var reciever in gameObject.GetComponentsInChildren<ISceneObjectMessageReciever>())
            {
                reciever.SendSceneObjectMessage(msg);
            }
        }

        /// <summary>
        /// Starts one reset coroutine per watched cloth; enableOnVisible waits one extra frame
        /// before re-enabling if the renderer is not visible.
        /// </summary>
        internal void ResetCloth(bool enableOnVisible = false)
        {
            foreach (var w in _clothRenderers)
            {
                StartCoroutine(ResetCloth(w.Cloth, w.Renderer, enableOnVisible));
            }
        }

        /// <summary>
        /// Compares by reference with the exact target transform; a child of that transform does
        /// not count.
        /// </summary>
        internal bool IsAttachedTo(Transform attachment)
        {
            if (_attachment == null)
            {
                return false;
            }
            return _attachment.Target == attachment;
        }

        /// <summary>
        /// True when the attachment target is the identifier's own transform or lies anywhere under
        /// it.
        /// </summary>
        internal bool IsAttachedTo(SceneObjectIdentifier identifier)
        {
            if (_attachment == null || _attachment.Target == null)
            {
                return false;
            }
            return _attachment.Target.GetComponentsInParent<SceneObjectIdentifier>().Any(i => i == identifier);
        }

        /// <summary>
        /// Only the first sub-object with that name is changed; an unknown name does nothing, and
        /// the representation is not updated either.
        /// </summary>
        public void SetSubObjectVisible(string name, bool value)
        {
            var item = SubObjects.FirstOrDefault(o => o.Name == name);
            if (item != null)
            {
                item.Transform.SetComponentsRecursive(value);
                if (_representation != null)
                {
                    _representation.SetSubObjectVisible(name, value);
                }
            }
        }

        /// <summary>
        /// Yields the transforms whose current state equals visible, skipping null entries and
        /// entries without a transform.
        /// </summary>
        private IEnumerable<Transform> GetSubObjects(bool visible)
        {
            foreach (var subObject in SubObjects)
            {
                if (subObject == null || subObject.Transform == null)
                {
                    continue;
                }
                if (_representation != null)
                {
                    if (_representation.IsSubObjectVisible(subObject.Name, subObject.DefaultEnabled) == visible)
                    {
                        yield return subObject.Transform;
                    }
                }
                else if (subObject.DefaultEnabled == visible)
                {
                    yield return subObject.Transform;
                }
            }
        }

        /// <summary>
        /// Persistence is stored before the null check, so a detach (null target) is recorded as
        /// well.
        /// </summary>
        internal void AttachTo(Transform target, string offsetTag = null, Transform attachmentSource = null, bool persistant = true)
        {
            if (persistant)
            {
                _persistance.StoreAttachment(target, offsetTag, attachmentSource);
            }
            if (target == null)
            {
                _attachment = null;
                return;
            }

            if (attachmentSource == null)
            {
                // With no source given, the AttachmentSource position is used, or this transform
                // if none is tagged.
                attachmentSource = GetPositionByUsage(PositionUsage.AttachmentSource);
            }

            var offset = attachmentSource;
            // An offset tag selects an IkAttachmentOffset position; without one, the source
            // doubles as the offset.
            if (!string.IsNullOrEmpty(offsetTag))
            {
                offset = GetPositionByUsage(PositionUsage.IkAttachmentOffset, offsetTag);
            }
            _attachment = new SceneObjectAttachment(
                attachmentSource,
                target,
                offset
            );
        }

        /// <summary>
        /// First looks for an entry matching both usage and tag. For a non-empty tag and a
        /// non-Custom usage it then takes the first entry with that usage and any tag, so
        /// IkAttachmentOffset "hand" can return an entry tagged "foot". Otherwise it returns this
        /// object's own transform.
        /// </summary>
        public Transform GetPositionByUsage(PositionUsage usage, string tag = "")
        {
            for (var i = 0; i < TaggedPositions.Count; i++)
            {
                var current = TaggedPositions[i];
                if (current.Usage == usage && current.Tag == tag && current.Transform != null)
                {
                    return current.Transform;
                }
            }
            if (!string.IsNullOrEmpty(tag) && usage != SceneObjectIdentifier.PositionUsage.Custom)
            {
                for (var i = 0; i < TaggedPositions.Count; i++)
                {
                    var current = TaggedPositions[i];
                    if (current.Usage == usage && current.Transform != null)
                    {
                        return current.Transform;
                    }
                }
            }
            return this.transform;
        }

        public Transform GetPositionByCustomTag(string tag)
        {
            return GetPositionByUsage(SceneObjectIdentifier.PositionUsage.Custom, tag);
        }

        /// <summary>
        /// Returns the first non-null entry that satisfies the predicate, or null when none does.
        /// </summary>
        private SceneObjectIdentifier.TaggedPosition GetTaggedPositionWhere(Func<SceneObjectIdentifier.TaggedPosition, bool> where)
        {
            for (var i = 0; i < this.TaggedPositions.Count; i++)
            {
                if (this.TaggedPositions[i] != null && where(this.TaggedPositions[i]))
                {
                    return this.TaggedPositions[i];
                }
            }
            return null;
        }

        void LateUpdate()
        {
            if (_clothRenderers.Count > 0 && DoClothReset)
            {
                foreach (var watcher in _clothRenderers)
                {
                    var pos = watcher.RootBone.position;
                    // LastPos is updated every frame, so this measures the move within one frame,
                    // e.g. a teleport of 0.5 exceeds the default 0.2 and resets the cloth.
                    if ((pos - watcher.LastPos).magnitude > ClothResetThreshold)
                    {
                        StartCoroutine(ResetCloth(watcher.Cloth, watcher.Renderer));
                    }
                    watcher.LastPos = pos;
                }
            }
            if (_attachment != null)
            {
                // The attachment updates before the pose is read below, so the representation gets
                // this frame's attached position.
                _attachment.Update();
            }
            if (_representation != null)
            {
                // The world position and the four quaternion components go to the representation
                // each frame.
                var pos = this.transform.position;
                var rot = this.transform.rotation;
                _representation.SetPosition(pos.x, pos.y, pos.z);
                _representation.SetRotation(rot.x, rot.y, rot.z, rot.w);
            }
        }

        /// <summary>
        /// Stores the new animation state name in the representation.
        /// </summary>
        private void OnVisualStateChanged(IAnimationProvider sender, string newstatename)
        {
            if (_representation != null)
            {
                _representation.VisualState = newstatename;
            }
        }

        /// <summary>
        /// Disables the cloth for one frame, waits at most one more frame if the renderer is not
        /// visible, then re-enables it.
        /// </summary>
        private IEnumerator ResetCloth(Cloth cloth, SkinnedMeshRenderer renderer, bool enableWhenRendered = false)
        {            
            cloth.enabled = false;
            yield return null;
            if (enableWhenRendered && !renderer.isVisible)
            {
                yield return null;
            }
            cloth.enabled = true;
        }
    }
}
