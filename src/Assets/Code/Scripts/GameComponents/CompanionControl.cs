/*
 * Service that keeps one CompanionBehaviourSet for each companion present in the current location
 * and ticks these sets on the main update. The list is rebuilt whenever the current context or the
 * companion set changes. It keeps companion components that belong to the current chapter and
 * whose root context is the location, and only those with a scene representation. On a location
 * change each companion is also placed, either at a spawn position or at its saved transform.
 * While interaction is not allowed, the active modules are stopped instead of updated.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents
{
    [InstantiateOnLoad]
    public class CompanionControl : ICompanionControl
    {

        public CompanionControl(IMessageBus bus, ISceneManager sceneManager, ISceneObjectMap sceneObjectMap, AssetPool assetPool,
                                IGameControl control, IPlayerControl player, IUpdateProvider updater)
        {
            _bus = bus;
            _sceneManager = sceneManager;
            _sceneObjectMap = sceneObjectMap;
            _assetPool = assetPool;
            _control = control;
            _player = player;

            // From construction onward, context changes, companion changes and main-loop ticks all
            // arrive at this instance.
            bus.Subscribe<CurrentContextChangedMessage>(OnContextChanged);
            bus.Subscribe<CompanionsChangedMessage>(OnCompanionsChanged);
            updater.RegisterUpdate(OnUpdate, UpdateType.Main);
        }

        /// <summary>
        /// Public interface
        /// </summary>
        public IEnumerable<CompanionBehaviourSet> CurrentCompanions { get { return _currentCompanions; } }

        private void OnContextChanged(CurrentContextChangedMessage msg)
        {
            _currentCompanions.Clear();
            foreach(var c in GetCurrentCompanions(msg.NewContextId))
            {
                // Companions without a scene object get no behaviour set and are skipped.
                var so = _sceneObjectMap.GetAssetRepresentation(c.Owner);
                if(so != null)
                {
                    // Companions are moved only on a change of the "location" layer; other layer
                    // changes rebuild the sets but leave the companions where they are.
                    if(msg.Layer == "location")
                    {
                        PlaceCompanion(so, msg);
                    }
                    _currentCompanions.Add(BuildBehaviourSet(so));
                }
            }

            CharacterMovementController.UpdateContextMoveType(msg.NewContext);
        }

        private void OnCompanionsChanged(CompanionsChangedMessage obj)
        {
            _currentCompanions.Clear();
            // The location is read from game control, not from the message, and companions are not
            // re-placed here.
            var location = _control.GetContext("location");
            foreach (var c in GetCurrentCompanions(location.GetAssetId()))
            {
                var so = _sceneObjectMap.GetAssetRepresentation(c.Owner);
                if (so != null)
                {
                    _currentCompanions.Add(BuildBehaviourSet(so));
                }
            }
            CharacterMovementController.UpdateContextMoveType(location);
        }

        private CompanionBehaviourSet BuildBehaviourSet(SceneObjectIdentifier ident)
        {
            var set = new CompanionBehaviourSet(ident);
            // Order matters: StayClose comes first, so under CompanionBehaviourSet's scan it can
            // interrupt FocusPlayer but not the other way round. The band is 1 to 4 units around
            // the player's transform.
            set.AddModule(new StayCloseModule(set, ident, _player.CurrentPlayerRepresentation.transform, 1.0f, 4.0f));
            set.AddModule(new FocusPlayerModule(set, ident, _player.CurrentPlayerRepresentation));
            return set;
        }

        private void OnUpdate(float obj)
        {
            // The active modules are stopped on every tick, and the sets are not updated, so
            // neither the ratings nor the idle timers advance until interaction is allowed again.
            if (!_control.MayInteract())
            {
                foreach (var companion in _currentCompanions)
                {
                    companion.DeactivateAll();
                }
                return;
            }
            foreach(var companion in _currentCompanions)
            {
                companion.Update(obj);
            }
        }

        private void PlaceCompanion(SceneObjectIdentifier companion, CurrentContextChangedMessage msg)
        {
            // There are three cases. Arriving from another context uses the spawn matching that
            // context and the change tag. With no old context and the tag "savegame", the stored
            // transform is restored. Otherwise a spawn with an empty source context is used.
            var oldContextId = msg.OldContextId;
            if (!string.IsNullOrEmpty(oldContextId))
            {
                var spawn = _sceneManager.FindSpawnPosition(companion.AssetId, pos => pos.SourceContextId == oldContextId && pos.Tag == msg.ContextChangedTag);
                if (spawn != null)
                {
                    spawn.Apply(companion.transform);
                }
            }
            else if(msg.ContextChangedTag == "savegame")
            {
                float px, py, pz;
                // The representation stores position and rotation as separate floats, which are
                // copied into a Vector3 and a Quaternion.
                companion.Representation.GetPosition(out px, out py, out pz);
                float rx, ry, rz, rw;
                companion.Representation.GetRotation(out rx, out ry, out rz, out rw);
                companion.transform.position = new Vector3(px, py, pz);
                companion.transform.rotation = new Quaternion(rx, ry, rz, rw);
            }
            else
            {
                var spawn = _sceneManager.FindSpawnPosition(companion.AssetId, pos => string.IsNullOrEmpty(pos.SourceContextId));
                if (spawn != null)
                {
                    spawn.Apply(companion.transform);
                }
                else
                {
                    Debug.LogWarning(string.Format("No initial SpawnPositon found for CurrentPlayer '{0}'. Make sure there is a SpawnPosion with empty 'SourceContextId'", companion.AssetId));
                }
            }
        }

        private IEnumerable<ICompanionComponent> GetCurrentCompanions(string newContextId)
        {
            // The iterator is lazy, so the chapter is read only when enumeration starts.
            var chapter = _control.GetContext("chapter");
            foreach (var c in _assetPool.GetComponents<ICompanionComponent>(c => c.IsCompanion))
            {
                // A companion is kept only if it has a context receiver, belongs to the current
                // chapter, and has the given context as its root.
                var context = c.Owner.GetComponent<IContextReciever>();
                if (context == null)
                    continue;
                if (!context.IsInContext(new AssetRef<IContextProvider>(chapter.GetAssetId())))
                    continue;
                if (!context.IsInRootContext(new AssetRef<IContextProvider>(newContextId)))
                    continue;
                yield return c;
            }
        }

        private IMessageBus _bus;
        private ISceneManager _sceneManager;
        private ISceneObjectMap _sceneObjectMap;
        private AssetPool _assetPool;
        private IGameControl _control;
        private IPlayerControl _player;
        private List<CompanionBehaviourSet> _currentCompanions = new List<CompanionBehaviourSet>();

    }

}
