using System.Collections.Generic;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    /// <summary>
    /// Utility script for enabling automatic camera changing as the group moves in and out of camera regions.
    /// If the group is inside an active camera region, then the corresponding camera will be enabled.
    /// If the group is inside multiple camera region, then the closest one will be chosen.
    /// If the group is inside no camera regions, the closest camera region will be chosen, selecting for the preferred camera.
    /// </summary>
    public class AutomaticCameraChanger : MonoBehaviour
    {
        public bool Active;
        private bool _initialized;
        private ICameraManager _cameraManager;
        private IMessageBus _messageBus;
        private IGameControl _gameControl;
        private bool _contextChanging;
        private HashSet<Collider> EnteredCameraTriggers = new HashSet<Collider>();
        
        private void Init()
        {
            _messageBus = ServiceLocator.GetService<IMessageBus>();
            _cameraManager = ServiceLocator.GetService<ICameraManager>();
            _gameControl = ServiceLocator.GetService<IGameControl>();
            _initialized = true;
        }
        #region on enabled/disabled
        private void OnEnable()
        {
            if (!_initialized)
            {
                Init();
            }
            if (_cameraManager == null)
            {
                Debug.LogWarning("ICameraManager not initialized");
                enabled = false;
            }
            _messageBus.Subscribe<CurrentContextChangingMessage>(OnContextChanging);
            _messageBus.Subscribe<CurrentContextChangedMessage>(OnContextChanged);
        }

        private void OnDisable()
        {
            _messageBus.UnsubscribeAll(this);
        }

        #endregion

        #region message responders
        private void OnContextChanging(CurrentContextChangingMessage obj)
        {
            _contextChanging = true;
        }


        private void OnContextChanged(CurrentContextChangedMessage obj)
        {
            _contextChanging = false;
            if (obj.Layer != "location") return;
            if (Active)EnableBestDirector();
        }
        #endregion
        public void EnableBestDirector(bool overrideAutomaticCameraChange=false)
        {
            if (!_cameraManager.AutomaticCameraChange && !overrideAutomaticCameraChange)
            {
                return;
            }
            string bestDirector = GetBestDirectorId();
            if(!string.IsNullOrEmpty(bestDirector))_cameraManager.SwitchToDirector(bestDirector);
        }
        private string GetBestDirectorId()
        {

            var context = _gameControl.GetContext("location");
            // see if we have a director directly specified by our current context
            string cameraForContext = _cameraManager.FindCameraDirectorIdForContext(context);
            if (cameraForContext != null)
            {
                //if we do, use it
                return cameraForContext;
            }
            // otherwise we calculate the closest camera region that is enabled for our context, and use that camera.
            EnteredCameraTriggers.RemoveWhere(collider =>
                collider == null || !collider.gameObject.activeInHierarchy);
            float minDistance = float.MaxValue;
            string cameraId = null;
            foreach (var collider in EnteredCameraTriggers)
            {
                var distance = Vector3.Distance(collider.transform.position,
                    transform.position);
                if (distance < minDistance)
                {
                    var cameraRegion = collider.GetComponentInParent<CameraRegion>();
                    if (cameraRegion != null && cameraRegion.Active)
                    {
                        cameraId = cameraRegion.CameraId;
                        minDistance = distance;
                    }
                }
            }
            return cameraId;
        }
        #region colliders
        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponentInParent<CameraRegion>() != null)
            {
                EnteredCameraTriggers.Add(other);
                if (Active && !_contextChanging)EnableBestDirector();
            }

        }
        private void OnTriggerExit(Collider other)
        {
            if (other.GetComponentInParent<CameraRegion>() != null)
            {
                EnteredCameraTriggers.Remove(other);
                if (Active && !_contextChanging)EnableBestDirector();
            }
        }
        #endregion
    }
}
