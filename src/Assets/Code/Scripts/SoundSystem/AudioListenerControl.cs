/*
 * Places a single persistent AudioListener relative to the player character and the active camera.
 * It is created on load with its dependencies, listens for player-character changes to learn its
 * target, and repositions the listener on each registered update. Initialization waits until the
 * sound manager, if it is initializable, reports ready. The listener object is then built on the
 * main thread, and updates are ignored until that has run.
 */
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem
{
    [InstantiateOnLoad]
    public class AudioListenerControl : IAudioListenerControl, IInitializable
    {
        private readonly IJobSystem _jobs;
        private readonly IPlayerControl _player;
        private readonly ICameraManager _camera;
        private readonly ISoundManager _soundManager;
        private Transform _transform;
        private AudioListener _listener;
        private SceneObjectIdentifier _target;

        /// <summary>
        /// Subscription and update registration happen in the constructor, so both are active
        /// before Initialize.
        /// </summary>
        public AudioListenerControl(IJobSystem jobs, IPlayerControl player, ICameraManager camera, IMessageBus bus, IUpdateProvider updater, ISoundManager soundManager)
        {
            _jobs = jobs;
            _player = player;
            _camera = camera;
            _soundManager = soundManager;
            bus.Subscribe<PlayerCharacterChangedMessages>(OnPlayerCharacterChanged);
            updater.RegisterUpdate(OnUpdate);
        }

        private void OnUpdate(float obj)
        {
            // IsInitialized is set only inside the main-thread job, so _transform stays unset
            // until then.
            if (!IsInitialized) return;

            // Without a target, which stays unset until the first character-change message, the
            // listener is not moved.
            if (_target != null && _camera.CurrentDirector != null && _camera.CurrentDirector.Camera != null)
            {
                Vector3 direction = (_camera.CurrentDirector.Camera.transform.position - _target.transform.position).normalized;
                // The y part is zeroed after normalizing, so when the camera is well above the
                // target the horizontal step is shorter than the configured distance.
                direction.y = 0;
                Vector3 position = _target.transform.position + Vector3.up*_soundManager.AudioSettings.DefaultListenerHeight;
                if (_soundManager.AudioSettings.DefaultListenerFrontCamera)
                {
                    // Example: target at the origin, camera at (0,0,-10), height 1.7, front 2. The
                    // start point is (0,1.7,0), about 10.14 from the camera, so the listener moves
                    // 8.14 toward it and ends near z = -8.14, roughly 2 units in front of the
                    // camera.
                    position += direction*((position - _camera.CurrentDirector.Camera.transform.position).magnitude -
                               _soundManager.AudioSettings.DefaultListenerFront);
                }
                else
                {
                    // With the same numbers, this branch moves 2 units from the target toward the
                    // camera, ending at z = -2.
                    position += direction*_soundManager.AudioSettings.DefaultListenerFront;
                }
                // Faces along the line from the camera through the listener, so left and right
                // match the camera view.
                Quaternion rotation = Quaternion.LookRotation(position - _camera.CurrentDirector.Camera.transform.position);
                _transform.position = position;
                _transform.rotation = rotation;
            }
        }

        private void OnPlayerCharacterChanged(PlayerCharacterChangedMessages obj)
        {
            // Takes the target from the player control at the time of the message.
            _target = _player.CurrentPlayerRepresentation;
        }

        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Sound managers that do not implement IInitializable count as ready at once.
        /// </summary>
        public bool MayInitialize
        {
            get
            {
                // Loading Data Must be loaded
                return !(_soundManager is IInitializable) || (_soundManager as IInitializable).IsInitialized;
            }
        }

        public void Initialize()
        {
            // Building the GameObject is queued on the main thread, and the ready flag is set only
            // after the listener exists.
            _jobs.RunInMainThread(() =>
                                      {
                                          GameObject go = new GameObject("MainAudioListener");
                                          // Kept across scene loads, so one listener serves every
                                          // scene.
                                          Object.DontDestroyOnLoad(go);
                                          _transform = go.transform;
                                          _listener = go.AddComponent<AudioListener>();
                                          IsInitialized = true;
                                      });
        }
    }
}
