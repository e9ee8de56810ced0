/*
 * Keeps a map from location id to CameraDirector and tracks which director is current, forwarding
 * each tick of the update provider to that director's modules. Directors add themselves under each
 * of their LocationIds, and if the requested active id turns up at registration, the manager
 * switches to it at once, so an id can be requested before its director exists. A switch stores
 * the old director's last pose, deactivates it, initialises the new one, publishes a change
 * message, optionally copies the stored pose onto the new camera, and then activates it.
 * Unregistering the current director first switches to no director.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    /// <summary>
    /// Manges cameras
    /// </summary>
    [InstantiateOnLoad]
    class CameraManager : ICameraManager, ICameraManagerCore
    {
        /// <summary>
        /// Null means no director is active; Update then does nothing.
        /// </summary>
        private CameraDirector _currentDirector;
        /// <summary>
        /// Keyed by location id, so one director can appear under several keys.
        /// </summary>
        private readonly Dictionary<String, CameraDirector> _directors = new Dictionary<string, CameraDirector>();
        private IMessageBus _messageBus;

        /// <summary>
        /// These remain null until a director is left for the first time and then keep the last
        /// pose, even across spells with no director, for the next blended switch.
        /// </summary>
        private Vector3? _lastCameraPosition;
        private Quaternion? _lastCameraRotation;
        private float? _lastFieldOfView;
        /// <summary>
        /// The requested id, which need not match any registered director.
        /// </summary>
        private string _activeCameraId;

        public CameraManager(IMessageBus messageBus, IUpdateProvider updateProvider)
        {
            _messageBus = messageBus;
            updateProvider.RegisterUpdate(Update);
        }

        public CameraDirector CurrentDirector
        {
            get { return _currentDirector; }
        }

        public IEnumerable<String> DirectorIds
        {
            get { return _directors.Keys; }
        }

        public string ActiveCameraId
        {
            get { return _activeCameraId; }
            set
            {
                // A registered id switches at once (the switch stores the id); any other id,
                // including null or empty, is only stored and the current director stays, until
                // RegisterDirector sees a director for it.
                if (!String.IsNullOrEmpty(value) &&_directors.ContainsKey(value))
                {
                    SwitchToDirector(value, false);
                }
                else
                {
                   _activeCameraId = value;
                }
            }
        }

        private void Update(float deltaTime)
        {
            if (_currentDirector != null)
            {
                _currentDirector.UpdateCameraModules(deltaTime);
            }
        }

        /// <summary>
        /// Walks up the parent chain until an owner id is a registered key: a context without a
        /// director whose parent has one yields the parent's id. Returns null if the chain runs
        /// out.
        /// </summary>
        public String FindCameraDirectorIdForContext(IContextProvider context)
        {
            if (context == null)
            {
                return null;
            }

            var key = context.Owner.Id;
            while (!_directors.ContainsKey(key))
            {
                if (context.Parent == null)
                {
                    return null;
                }
                context = context.Parent.Component;
                key = context.Owner.Id;
            }
            return key;
        }

        public CameraDirector GetDirector(string directorId)
        {
            // Null or empty ids return null without logging; unknown ids are logged.
            if (String.IsNullOrEmpty(directorId))
            {
                return null;
            }

            CameraDirector director = null;
            if (_directors.TryGetValue(directorId, out director))
            {
                return director;
            }
            
            Debug.Log("Director with id " + directorId + " not registered");
            return null;
        }

        public void SwitchToDirector(string directorId, bool blend = false)
        {
            // The id is stored even if it is unknown; an unknown id resolves to no director, so
            // the current one is deactivated and no camera stays active.
            _activeCameraId = directorId;
            var director = GetDirector(directorId);
            if (_currentDirector != director)
            {
                SwitchToDirector(director, blend);
            }
        }

        private bool _automaticCameraChange = true;

        public bool AutomaticCameraChange
        {
            get { return _automaticCameraChange; }
            set { _automaticCameraChange = value;}
        }

        private void SwitchToDirector(CameraDirector director, bool blend = false)
        {
            if (_currentDirector == director)
            {
                return;
            }

            var old = _currentDirector;
            if (old != null)
            {
                // The pose is read before Deactivate so it matches what was last rendered.
                _lastCameraPosition = old.LastPosition;
                _lastCameraRotation = old.LastRotation;
                _lastFieldOfView = old.LastFieldOfView;
            }

            if (_currentDirector != null)
            {
                _currentDirector.Deactivate();
            }
            _currentDirector = director;
            if (_currentDirector != null)
            {
                // Init runs on each switch, so the camera lookup reflects the scene objects
                // present at that moment.
                _currentDirector.Init();
            }

            // Published after the new director is initialised but before it is activated, with the
            // last stored rotation.
            _messageBus.Publish(new CurrentCameraDirectorChangingMessage(this, old, director, _lastCameraRotation));

            if (_currentDirector != null)
            {
                // With blend, the new camera starts from the previous camera's stored pose and
                // field of view, and Activate then passes blend on to its modules.
                if (blend)
                {
                    if (_lastCameraPosition != null)
                        _currentDirector.Camera.transform.position = (Vector3)_lastCameraPosition;
                    if (_lastCameraRotation != null)
                        _currentDirector.Camera.transform.rotation = (Quaternion)_lastCameraRotation;
                    if (_lastFieldOfView != null)
                        _currentDirector.Camera.fieldOfView = (float)_lastFieldOfView;
                }

                _currentDirector.Activate(blend);
            }
        }

        /// <summary>
        /// A director registered again under the same id only warns; a different director under a
        /// taken id logs an error and the first one keeps the id.
        /// </summary>
        public void RegisterDirector(CameraDirector director)
        {
            foreach (var locationId in director.LocationIds)
            {
                if (_directors.ContainsKey(locationId))
                {
                    if (_directors[locationId] == director)
                    {
                        Debug.LogWarning("Director for location id " + locationId + " already registered");
                        continue;
                    }
                    Debug.LogError("There is already another director registered for location id " + locationId);
                    continue;
                }
                _directors.Add(locationId, director);
                // Completes a switch that was requested before this director was registered.
                if (_activeCameraId == locationId)
                {
                    SwitchToDirector(_activeCameraId, false);
                }
            }
        }

        public void UnregisterDirector(CameraDirector director)
        {
            if (director == _currentDirector)
            {
                _lastCameraPosition = _currentDirector.LastPosition;
                _lastCameraRotation = _currentDirector.LastRotation;
                _lastFieldOfView = _currentDirector.LastFieldOfView;
                // The empty id resolves to no director, so the current one is deactivated; this
                // also clears any stored active id.
                SwitchToDirector(string.Empty, false);
            }

            // Only keys that map to this director are removed; ids that are missing or owned by
            // another director are logged as errors.
            foreach (var locationId in director.LocationIds)
            {
                if (_directors.ContainsKey(locationId))
                {
                    if (_directors[locationId] == director)
                    {
                        _directors.Remove(locationId);
                    }
                    else
                    {
                        Debug.LogError("Could not deregister director for location id " + locationId +
                                       " because there is a different director registered.");
                    }
                }
                else
                {
                    Debug.LogError("Could not deregister director for location id " + locationId +
                                   " because there is no director registered for this id.");
                }
            }
        }

        /// <summary>
        /// Resets the settings component on the director registered as CUTSCENE_CAMERA, logging an
        /// error if its camera lacks that component.
        /// </summary>
        public void ResetCutsceneCameraValues()
        {
            var camDirector = GetDirector("CUTSCENE_CAMERA");
            var dofComp = camDirector.Camera.GetComponent<CutsceneCameraSettings>();
            if (dofComp != null)
            {
                dofComp.ResetValues();
            }
            else
            {
                Debug.LogError("Did not find CutsceneCameraSettings in cutscene camera");
            }
        }
    }
}
