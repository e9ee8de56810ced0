/*
 * Tracks which scene object represents the player character and keeps its components, camera focus
 * and position in step with game messages. The constructor subscribes to player change, context
 * change and interaction block messages on the bus, and registers a per-frame update. When the
 * player character changes, the old character's movement controller is switched to AI and its
 * automatic camera changer is deactivated. The new character gets player control and becomes the
 * camera's main focus. On a context change the player is placed at a matching spawn point or at
 * its saved pose, and each frame small walking distances are summed into a "Walked" statistic.
 */
using System;

using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;

using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents
{
    [InstantiateOnLoad]
    public class PlayerControl : IPlayerControl
    {
        SceneObjectIdentifier _currentPlayer;
        CharacterAnimatorController _animatorController;
        ISceneObjectMap _sceneObjectMap;
        ISceneManager _sceneManager;
        ICameraManager _cameraManager;
        /// <summary>
        /// Position from the last measured frame. It is null right after a player change, so the
        /// first frame only records a position and measures no distance.
        /// </summary>
        private Vector3? _lastPlayerPos;
        /// <summary>
        /// Distance walked since the last statistic write; it is flushed once it reaches one unit.
        /// </summary>
        private float _totalMovement = 0f;
        private IPlatformManager _platform;
        IGameControl _control;

        public PlayerControl(IMessageBus bus, ISceneObjectMap objectMap, ISceneManager sceneManager, ICameraManager cameraManager, IUpdateProvider updater)
        {
            _sceneObjectMap = objectMap;
            _sceneManager = sceneManager;
            _cameraManager = cameraManager;
            bus.Subscribe<PlayerCharacterChangedMessages>(OnPlayerChanged);
            bus.Subscribe<CurrentContextChangedMessage>(OnContextChanged);
            bus.Subscribe<InteractionBlockChangedMessage>(OnInteractionBlockChanged);
            updater.RegisterUpdate(OnUpdate);
        }

       

        /// <summary>
        /// Resolved from the service locator on first access and cached after that.
        /// </summary>
        private IPlatformManager Platform
        {
            get
            {
                if (_platform == null)
                {
                    _platform = ServiceLocator.GetService<IPlatformManager>();
                }
                return _platform;
            }
        }

         /// <summary>
         /// Resolved lazily like Platform; OnUpdate uses it to check whether device input is
         /// currently allowed.
         /// </summary>
         IGameControl Control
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

        public SceneObjectIdentifier CurrentPlayerRepresentation
        {
            get
            {
                return _currentPlayer;
            }
        }

        /// <summary>
        /// Distance is measured only while the animator is in default motion and device input is
        /// allowed. Frames skipped by these checks leave _lastPlayerPos unchanged, so the next
        /// measured step spans the whole gap and may then fail the speed limit below.
        /// </summary>
        private void OnUpdate(float dt)
        {
            if (_animatorController == null)
            {
                return;
            }
            if (_animatorController.State != CharacterAnimatorController.ActorState.DefaultMotion)
            {
                return;
            }
            if (!Control.MayInteract(BlockOperations.DeviceInputEvents))
            {
                return;
            }
            if (_lastPlayerPos.HasValue)
            {
                var diff = Vector3.Distance(_lastPlayerPos.Value, _animatorController.transform.position);
                // Steps at or above 3 units per second are not counted. At a deltaTime of 0.02 the
                // limit is 0.06, so a 0.05 move counts but a 2-unit spawn jump does not. The
                // position is still recorded afterwards either way.
                if (diff < 3f * Time.deltaTime)
                {
                    _totalMovement += diff;
                    if (_totalMovement >= 1f)
                    {
                        // Passes the accumulated amount, then resets it. At 0.05 per frame this is
                        // written after 20 frames with a value of 1.0.
                        ServiceLocator.GetService<IPlatformManager>().Statistics.SetStat("Walked", _totalMovement);
                        _totalMovement = 0f;
                    }
                }
            }
            _lastPlayerPos = _animatorController.transform.position;
        }

        private void OnContextChanged(CurrentContextChangedMessage obj)
        {
            // Without a current player there is nothing to place.
            if (_currentPlayer == null)
            {
                return;
            }

            var oldContext = obj.OldContextId;
            if (!string.IsNullOrEmpty(oldContext))
            {
                // When coming from another context, this uses the spawn point whose source context
                // is the one just left and whose tag matches the change tag. If none matches, the
                // player keeps its current transform.
                var pos = _sceneManager.FindSpawnPosition(_currentPlayer.AssetId, s => { return s.SourceContextId == oldContext && s.Tag == obj.ContextChangedTag; });
                if (pos != null)
                {
                    pos.Apply(_currentPlayer.transform);
                }
            }
            else if (obj.ContextChangedTag == "savegame")
            {
                // With no previous context and the "savegame" tag, the pose stored on the
                // representation is restored.
                float x, y, z; _currentPlayer.Representation.GetPosition(out x, out y, out z);
                float rx, ry, rz, rw; _currentPlayer.Representation.GetRotation(out rx, out ry, out rz, out rw);
                _currentPlayer.transform.position = new Vector3(x, y, z);
                _currentPlayer.transform.rotation = new Quaternion(rx, ry, rz, rw);
            }
            else
            {
                // In every other case, a spawn point with an empty source context serves as the
                // initial position.
                var initial = _sceneManager.FindSpawnPosition(_currentPlayer.AssetId, s => { return string.IsNullOrEmpty(s.SourceContextId); });
                if (initial != null)
                {
                    initial.Apply(_currentPlayer.transform);
                }
                else
                {
                    Debug.LogWarningFormat("No initial SpawnPositon found for CurrentPlayer '{0}'. Make sure there is a SpawnPosion with empty 'SourceContextId'", _currentPlayer.AssetId);
                }
            }

            // Runs after any repositioning so that movement restrictions reflect the new place.
            // This expects the player to carry a CharacterMovementController.
            CharacterMovementController mover = _currentPlayer.GetComponent<CharacterMovementController>();
            mover.UpdateMovementRestriction();
        }

        private void OnInteractionBlockChanged(InteractionBlockChangedMessage msg)
        {
            // Acts only when device input is permitted: it clears any character focus and turns
            // automatic camera changing back on.
            if (_currentPlayer != null && msg.MayInteract(BlockOperations.DeviceInputEvents))
            {
                var focus = _currentPlayer.GetComponent<CharacterFocusController>();
                if (focus != null)
                {
                    focus.Unfocus();
                }
                var cameraChanger = _currentPlayer.GetComponentInChildren<AutomaticCameraChanger>();
                if (cameraChanger != null)
                {
                    _cameraManager.AutomaticCameraChange = true;
                    cameraChanger.EnableBestDirector(false);
                }
            }
        }

        private void OnPlayerChanged(PlayerCharacterChangedMessages obj)
        {
            // The old character is handed back to AI before the new one takes over.
            if (obj.OldCharacter != null)
            {
                DeactivatePlayerComponents(obj.OldCharacter.Owner);
            }
            if (obj.NewCharacter != null)
            {
                _currentPlayer = _sceneObjectMap.GetAssetRepresentation(obj.NewCharacter.Owner);
                _animatorController = _currentPlayer.GetComponent<CharacterAnimatorController>();
                // Reset so the first update after the switch does not count the distance between
                // the two characters.
                _lastPlayerPos = null;
                ActivatePlayerComponents(obj.NewCharacter.Owner);
            }
            else
            {
                _currentPlayer = null;
            }
            // Uses Unity's object truth test, so a destroyed representation also leaves the camera
            // without a main focus.
            CameraDirector.MainFocus = _currentPlayer ? _currentPlayer.transform : null;
        }

        /// <summary>
        /// Switches the character's movement to AI and stops its camera changer. A missing
        /// representation is logged, and missing components are skipped.
        /// </summary>
        private void DeactivatePlayerComponents(GalsaNia.GameCoreLib.Assets.Asset player)
        {
            var obj = _sceneObjectMap.GetAssetRepresentation(player);
            if (obj != null)
            {
                var c = obj.GetComponent<CharacterMovementController>();
                if (c != null)
                {
                    c.Type = CharacterMovementController.ControllerType.AI;
                }
                var cameraChanger = obj.GetComponentInChildren<AutomaticCameraChanger>();
                if (cameraChanger != null)
                {
                    cameraChanger.Active = false;
                }
            }
            else
            {
                Logger.Log("Did not find SceneObjectIdentifier for " + player.Id);
            }
        }

        /// <summary>
        /// Reverses DeactivatePlayerComponents: it gives the character player-driven movement and
        /// activates its camera changer.
        /// </summary>
        private void ActivatePlayerComponents(GalsaNia.GameCoreLib.Assets.Asset player)
        {
            var obj = _sceneObjectMap.GetAssetRepresentation(player);
            if (obj != null)
            {
                var c = obj.GetComponent<CharacterMovementController>();
                if (c != null)
                {
                    c.Type = CharacterMovementController.ControllerType.Player;
                }
                var cameraChanger = obj.GetComponentInChildren<AutomaticCameraChanger>();
                if (cameraChanger != null)
                {
                    cameraChanger.Active = true;
                }
            }
            else
            {
                Logger.Log("Did not find SceneObjectIdentifier for " + player.Id);
            }
        }
    }
}
