/*
 * Drives a running vision every frame. It reads the vision time from the first actor animator and
 * lights each hotspot's beacon inside its time window. It slows all actor animators while the
 * player is near an activatable hotspot or, with actor tracking, far from the actors. Slowdown
 * near a hotspot builds that hotspot's timeout, and a full timeout plays its timeout sequence and
 * sets _gameOver, which the next sequence-player state change turns into stopping the vision and
 * calling GameOver. Each frame the slowdown and timeout intensities drive scene samplers, audio,
 * camera vignette and exposure, and controller rumble. StartVision fills the hotspot, animator and
 * actor lists from the scene map, and StopVision resets and empties them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Audio;
using GalsaNia.BlackMirror;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using IPlayerControl = GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.IPlayerControl;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision
{
    /// <summary>
    /// _currentVision, _foundCount and _currentIntensity are used here but declared in
    /// DefaultVisionSystem; StartVision expects _currentVision to be set before it is called.
    /// </summary>
    public class UnityVisionSystem : DefaultVisionSystem
    {
        private const float TIMEOUT_TRESHOLD = 1.0f;
        private const float ACTIVATION_TRESHOLD = 0.99f;
        private ISceneObjectMap _map;
        
        /// <summary>
        /// One entry per hotspot of the current vision, pairing its logic component with its scene
        /// behaviour; filled by StartVision and cleared by StopVision.
        /// </summary>
        private List<HotspotPair> _hotspots = new List<HotspotPair>();
        /// <summary>
        /// Animators of the vision actors: the first one gives the vision time in GetAnimTime, and
        /// all of them get the computed speed each frame.
        /// </summary>
        private List<Animator> _animators = new List<Animator>();
        /// <summary>
        /// Actor representations, used only to find the nearest actor when the vision tracks
        /// actors.
        /// </summary>
        private List<SceneObjectIdentifier> _actors = new List<SceneObjectIdentifier>();

        /// <summary>
        /// Scene objects implementing IVisionSampler: rebuilt after a location change and in
        /// StartVision, emptied before a location change and in StopVision.
        /// </summary>
        private List<IVisionSampler> _samplers = new List<IVisionSampler>();
        
        private IPlayerControl _player;
        private ActionSequencePlayer _seqPlayer;
        private ICameraManager _cameraManager;
        private IInputManager _inputManager;
        private IGameControl _gameControl;
        private ISoundManager _soundManager;
        
        /// <summary>
        /// Written on every enabled-vision frame for VisionDebugMode, and kept at their last values
        /// after the vision stops.
        /// </summary>
        public float Debug_Time { get; private set; }
        public float Debug_Speed { get; private set; }
        public float Debug_Timeout { get; private set; }
        public float Debug_MinGhostDistance { get; private set; }
        
        public UnityVisionSystem(IMessageBus bus, IUpdateProvider updater, 
            ISceneObjectMap map,  IPlayerControl player, 
            ActionSequencePlayer seqPlayer, 
            ICameraManager cMgr, IInputManager iMgr, IGameControl gCtrl, ISoundManager sMGr)
        {
            // Only location-layer context changes touch the sampler list: it is emptied before the
            // change and rescanned after it.
            bus.Subscribe<CurrentContextChangingMessage>(OnContextChanging, c => c.Layer == "location");
		    bus.Subscribe<CurrentContextChangedMessage>(OnContextChanged, c => c.Layer == "location");
		    // Game-over handling waits for the sequence player's active state to change after the
		    // timeout sequence has been started.
		    bus.Subscribe<ActionSequencePlayerActiveChangedMessage>(OnSequenceActiveChanged);
            bus.Subscribe<GameStoppingMessage>(OnGameStopping);
		    updater.RegisterUpdate(OnGameUpdate);

            _map = map;
            _player = player;
            _seqPlayer = seqPlayer;
            _cameraManager = cMgr;
            _inputManager = iMgr;
            _gameControl = gCtrl;
            _soundManager = sMGr;
        }

        private void OnGameStopping(GameStoppingMessage obj)
        {
            StopVision();
        }

        /// <summary>
        /// With an enabled vision this computes one animator speed from every hotspot, or from
        /// actor distance, and sends the derived intensities to samplers, audio, camera and rumble.
        /// With a vision that is set but not enabled, and no sequence playing, it only samples the
        /// start preview.
        /// </summary>
        private void OnGameUpdate(float dt)
        {
            if (_currentVision != null && _currentVision.Enabled)
            {
                float timeoutIntensity = 0f;
                // Starts at full vision speed; each hotspot can only lower it through the
                // Mathf.Min below.
                float activationSpeed = _currentVision.VisionSpeed;
                float animTime = GetAnimTime();

                // visual beacon update
                foreach (var h in _hotspots)
                {
                    SampleBeacon(h, animTime);
                }
                
                Vector3 playerPos = _player.CurrentPlayerRepresentation.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.VisionTracking).position;

                foreach (var h in _hotspots)
                {
                    if (h == null || h.Behaviour == null)
                        continue;
                    
                    if (!h.Component.IsActivatable)
                        continue;
                    
                    // With positionInfluence 1 the factor is 0 at the activation time and 0.1
                    // outside the window. With positionInfluence 0.5 it is 0.5 at the activation
                    // time and 0.55 outside. It is 1 only when positionInfluence is 0.
                    float speedFactor = GetHotspotSpeed(
                        h.Behaviour.GetPositionInfluence(playerPos),
                        animTime,
                        h.Component.ActivationTime,
                        h.Component.SlowdownDuration);

                    // The component is enabled only while the vision time is within ActivationTime
                    // ± ActivationDuration/2, both ends included; for example, time 10 and
                    // duration 2 give [9, 11].
                    if (IsHotspotTime(h, animTime))
                    {
                        h.Component.Enable();
                    }
                    else
                    {
                        h.Component.Disable();
                    }
                    
                    // The slowest hotspot wins, so two overlapping hotspots do not slow the
                    // animators more than either one alone.
                    activationSpeed = Mathf.Min(activationSpeed, _currentVision.VisionSpeed * speedFactor);

                    // Timeouts neither grow nor drain while a sequence plays.
                    if (!_seqPlayer.IsActive)
                    {
                        // Any slowdown adds timeout at real-time rate, and no slowdown drains it
                        // three times as fast, so one second of slowdown takes a third of a second
                        // to recover.
                        if (speedFactor < 1.0f)
                        {
                            h.Component.AddTimeout(dt);
                        }
                        else
                        {
                            h.Component.RemoveTimeout(dt * 3 /* recover 3x as fast as taking damage */);
                        }
                    
                        timeoutIntensity = Mathf.Max(timeoutIntensity, h.Component.GetTimeoutIntensity());

                        // The break leaves the remaining hotspots unprocessed for this frame;
                        // _gameOver then freezes animator speed, audio and camera updates until
                        // OnSequenceActiveChanged handles it.
                        if (h.Component.GetTimeoutIntensity() >= 1.0f)
                        {
                            _seqPlayer.PlaySequence(h.Component.TimeoutSequence.Component, -1, false);
                            _gameOver = true;

                            ResetAllCameras();
                            _soundManager.VisionModule.VisionDeactivated();
                            break; // stop all other potential timeouts here
                        }
                    }
                }

                if (_currentVision.ActorTracking)
                {
                    // Actor tracking replaces every hotspot result. Speed is full at
                    // MinActorDistance or closer and zero at MaxActorDistance or farther; for
                    // example, Min 2, Max 10 and a distance of 6 give 0.5 × VisionSpeed. With no
                    // actors the distance is infinite and the speed is 0.
                    activationSpeed = Mathf.InverseLerp(_currentVision.MaxActorDistance, _currentVision.MinActorDistance, GetMinGhostDistance(playerPos)) * _currentVision.VisionSpeed;
                }

                if (!_gameOver)
                {
                    // apply anim speed
                    foreach (var a in _animators)
                    {
                        a.speed = activationSpeed;
                    }
                }
                
                // debug time
                Debug_Time = animTime;
                Debug_Speed = activationSpeed;
                Debug_Timeout = timeoutIntensity;
                Debug_MinGhostDistance = GetMinGhostDistance(playerPos);
                
                // scene samplers
                SampleScene(VisionSampleType.Slowdown, 1.0f - activationSpeed);
                SampleScene(VisionSampleType.Timeout, timeoutIntensity);

                if (!_gameOver)
                {
                    // audio
                    _soundManager.VisionModule.UpdateSlowdown(1.0f - activationSpeed);
                    _soundManager.VisionModule.UpdateTimeout(timeoutIntensity);

                    // camera
                    SampleCamera(1.0f - activationSpeed, timeoutIntensity);
                }
                // Rumble keeps updating even after game over, unlike audio and camera.
                SampleController(timeoutIntensity);
            }
            else if (_currentVision != null && !_seqPlayer.IsActive)
            {
                // vision preview
                SampleScene(VisionSampleType.Start, _visionStartIntensity);
            }
        }

        bool IsHotspotTime(HotspotPair hotspot, float animTime)
        {
            var low = hotspot.Component.ActivationTime - hotspot.Component.ActivationDuration / 2f;
            var high = hotspot.Component.ActivationTime + hotspot.Component.ActivationDuration / 2f;

            return animTime >= low && animTime <= high;
        }

        private void SampleController(float timeoutIntensity)
        {
            // There is no rumble up to half timeout; above that it rises linearly to 1, so a
            // timeout of 0.75 gives a rumble of 0.5.
            if (timeoutIntensity > 0.5f)
            {
                float t = Mathf.InverseLerp(0.5f, 1.0f, timeoutIntensity);
                _inputManager.Rumble(t);
            }
            else
                _inputManager.Rumble(0f);
            
        }

        private void SampleCamera(float slowdownIntensity, float timeoutIntensity)
        {
            // Only the current director's camera is adjusted here, while ResetAllCameras clears
            // every post-processing behaviour in the scene.
            var camObj = _cameraManager.CurrentDirector.Camera;
            var postProc = camObj.GetComponent<TweakablePostProcessingBehaviour>();
            if (postProc != null)
            {
                // Vignette adds up to 0.15 from slowdown and 0.5 from timeout. Above half timeout
                // a sine pulse of 0 to 0.1 is added, and its frequency grows with the timeout, so
                // the value peaks at 0.75.
                float vignetteValue = 0f;
                vignetteValue += Mathf.Lerp(0.0f, 0.15f, slowdownIntensity);
                vignetteValue += Mathf.Lerp(0.0f, 0.5f, timeoutIntensity);
                if (timeoutIntensity > 0.5)
                {
                    vignetteValue += Mathf.Lerp(0.0f, 0.1f, Mathf.Sin(Time.time * (timeoutIntensity * 20)) / 2.0f + 0.5f);
                }
                postProc.VignetteIntensity = vignetteValue;
                
                // Exposure stays 0 up to a timeout of 0.4, then rises to 0.3 at full timeout; for
                // example, a timeout of 0.7 gives 0.15.
                float exposureValue = Mathf.Lerp(0f, 0.3f, Mathf.InverseLerp(0.4f, 1.0f, timeoutIntensity));
                postProc.ExposureIntensity = exposureValue;
            }
        }

        private void ResetAllCameras()
        {
            foreach (var b in UnityEngine.Object.FindObjectsOfType<TweakablePostProcessingBehaviour>())
            {
                Debug.Log("reset cam " + b.name);
                b.VignetteIntensity = 0f;
                b.ExposureIntensity = 0f;
            }
        }

        private void SampleScene(VisionSampleType type, float t)
        {
            if (_samplers != null)
            {
                for (int i = 0; i < _samplers.Count; i++)
                {
                    var sampler = _samplers[i];
                    if (sampler.GetSampleType() == type)
                    {
                        // A negative sample index samples on every call; any other index samples
                        // only while it equals _foundCount.
                        if (sampler.GetSampleIndex() < 0 || sampler.GetSampleIndex() == _foundCount)
                        {
                            sampler.Sample(t);
                        }
                    }
                }
            }
        }

        private void SampleBeacon(HotspotPair hotspot, float animTime)
        {
            // While a sequence plays, each active beacon is switched off and its component's
            // HotspotEnabled flag is cleared.
            if (_seqPlayer.IsActive)
            {
                // stop all beacons when in cutscene
                if (hotspot.Behaviour.Beacon.IsActive)
                {
                    hotspot.Behaviour.Beacon.Deactivate();
                    hotspot.Component.HotspotEnabled = false;
                }
                return;
            }
            
            var low = hotspot.Component.ActivationTime - hotspot.Component.ActivationDuration / 2f;
            var high = hotspot.Component.ActivationTime + hotspot.Component.ActivationDuration / 2f;
            // Here the upper end of the window is excluded. Inside the window the beacon factor is
            // (animTime − low) divided by half the duration: 0 at low, 1 at ActivationTime and
            // nearly 2 just before high. For example, time 10, duration 2 and animTime 10.5 give
            // 1.5.
            if (hotspot.Component.IsActivatable && animTime >= low && animTime < high)
            {
                if (!hotspot.Behaviour.Beacon.IsActive)
                {
                    hotspot.Behaviour.Beacon.Activate();
                    hotspot.Component.HotspotEnabled = true;
                    _soundManager.VisionModule.BeaconActivated(hotspot.Behaviour.transform);
                }
                
                // hotspot time 
                hotspot.Behaviour.Beacon.Sample(((animTime - low) / (hotspot.Component.ActivationDuration / 2f)));
            }
            else
            {
                if (hotspot.Behaviour.Beacon.IsActive)
                {
                    hotspot.Behaviour.Beacon.Deactivate();
                    hotspot.Component.HotspotEnabled = false;
                }
            }
        }

        private float GetAnimTime()
        {
            // Without animators, or without a clip, the vision time is wall-clock time that loops
            // every 20 seconds.
            if (_animators.Count == 0) return Time.time % 20.0f;
            
            var anim = _animators.First();
            AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo(0);
            if (clipInfo.Length > 0)
            {
                // Seconds into the current layer-0 clip. normalizedTime counts loops in its whole
                // part, so on a looping clip this keeps growing past the clip length.
                return clipInfo[0].clip.length * stateInfo.normalizedTime;
            }
            else
            {
                Debug.LogError("vision animator " + anim.name + " has no active animation!");
                return Time.time % 20.0f;
            }
        }

        /// <summary>
        /// The time influence is 1 at activationTime and falls linearly to 0 at either edge of a
        /// window built from the fourth argument; InverseLerp clamps it to 0 outside that window.
        /// The caller passes SlowdownDuration as the fourth argument, so this window can differ
        /// from the beacon's activation window.
        /// </summary>
        float GetHotspotSpeed(float positionInfluence, float animTime, float activationTime, float activationDuration)
        {
            // all the Vision logic happens here

            float low = activationTime - activationDuration / 2f;
            float high = activationTime + activationDuration / 2f;
            float timeInfluence;

            // speed is ...
            // 0 if inside circle
            // 1 if not within circle
            // lerp from 0 to 1 if in time window

            if (animTime < activationTime) // before activation time, going down
            {
                timeInfluence = Mathf.InverseLerp(low, activationTime, animTime);
            }
            else // after activation time, going up
            {
                timeInfluence = Mathf.InverseLerp(high, activationTime, animTime);
            }

            var speed = 1.0f - positionInfluence * Mathf.Lerp(0.9f, 1f, timeInfluence);

            return speed;
        }

        private float GetMinGhostDistance(Vector3 playerPos)
        {
            float dist = float.PositiveInfinity;
            foreach (var x in _actors)
            {
                // Measured to each actor's InteractionPoint. The result stays positive infinity
                // when there are no actors.
                dist = Mathf.Min(dist, (x.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint).transform.position - playerPos).magnitude);
            }

            return dist;
        }

        private void OnContextChanging(CurrentContextChangingMessage obj)
        {
            _samplers.Clear();
        }
        
        private void OnContextChanged(CurrentContextChangedMessage obj)
        {
            RefreshVisionSamplers();
        }

        private bool _gameOver;
        
        /// <summary>
        /// Runs on every change of the sequence player's state. Only with _gameOver set does it
        /// stop the vision, fade to black and call GameOver, then clear the flag so this happens
        /// once.
        /// </summary>
        void OnSequenceActiveChanged(ActionSequencePlayerActiveChangedMessage obj)
        {
            if (_gameOver)
            {
                StopVision();
                
                var sf = ServiceLocator.GetService<IScreenFader>();
                sf.FadeToColor(Color.black, 1, true);
                
                
                ShowGameOverScreen();
                    
                _gameOver = false;
            }
        }

        private void ShowGameOverScreen()
        {
            var gc = ServiceLocator.GetService<IGameControl>();
            gc.GameOver();
        }

        private void RefreshVisionSamplers()
        {
            _samplers.Clear();

            // Scans every active MonoBehaviour in the loaded scenes, so a sampler on an inactive
            // object is left out until the next refresh.
            foreach (var x in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                if (x is IVisionSampler)
                {
                    _samplers.Add(x as IVisionSampler);
                }
            }
        }

        public override void SetVisionStartIntensity(float intensity)
        {
            base.SetVisionStartIntensity(intensity);
            // A local copy is kept so the preview branch of OnGameUpdate can sample it.
            _visionStartIntensity = intensity;
        }

        private float _visionStartIntensity;
        
        /// <summary>
        /// Each vision actor asset must carry an AutoAnimationController and an Animator, and each
        /// hotspot asset a VisionHotspotBehaviour. A hotspot without a beacon gets the default
        /// beacon prefab as a child, with its components switched off so it stays hidden until
        /// Activate.
        /// </summary>
        public override void StartVision()
        {
            RefreshVisionSamplers();
            
            _currentVision.Enabled = true;
            
            foreach (var a in _currentVision.VisionActors)
            {
                var r = _map.GetAssetRepresentation(a.Asset);
                var a2 = r.GetComponent<AutoAnimationController>();
                a2.PlayAnimation(_currentVision.AnimationName);
                
                _animators.Add(r.GetComponent<Animator>());
                _actors.Add(r);
            }
            
            foreach (var h in _currentVision.Hotspots)
            {
                var r = _map.GetAssetRepresentation(h.Asset);
                var hb = r.GetComponent<VisionHotspotBehaviour>();
                _hotspots.Add(new HotspotPair(h.Component, hb));
                
                // create visual beacon
                if (hb.Beacon == null)
                {
                    var fx = ServiceLocator.GetService<IResourcePackageManager>().GetAsset<GameObject>("common_fx", "DefaultVisionBeacon.prefab");

                    var go = UnityEngine.Object.Instantiate(fx, hb.transform);
                    hb.Beacon = go.GetComponent<VisionBeaconSampler>();
                    hb.Beacon.transform.SetComponentsRecursive(false);
                }
            }

            _soundManager.VisionModule.VisionActivated();
        }

        /// <summary>
        /// Does nothing when no vision is set. keepEffects skips zeroing the Start samplers, so the
        /// preview look stays on screen. Animator speeds are reset to 1 before the lists are
        /// cleared, because afterwards the animators are no longer reachable.
        /// </summary>
        public override void StopVision(bool keepEffects = false)
        {
            if (_currentVision != null)
            {
                // stop beacons
                foreach (var h in _hotspots)
                {
                    if (h.Behaviour != null && h.Behaviour.Beacon != null) 
                        h.Behaviour.Beacon.Deactivate();
                }

                // reset hotspots
                foreach (var h in _currentVision.Hotspots)
                {
                    h.Component.Reset();
                }

                foreach (var startSpot in _currentVision.StartSpots)
                {
                    startSpot.Component.Reset();
                }

                
                foreach (var a in _animators)
                {
                    a.speed = 1;
                }

                _foundCount = 0;
                _currentIntensity = 0f;
                _visionStartIntensity = 0f;
                _currentVision.Enabled = false;
                _currentVision = null;

                if (!keepEffects)
                {
                    SampleScene(VisionSampleType.Start, 0f);
                }
                
                ResetAllCameras();
                
                _hotspots.Clear();
                _animators.Clear();
                _actors.Clear();
                _samplers.Clear();
                
                _soundManager.VisionModule.VisionDeactivated();
            }
        }

        /// <summary>
        /// Unlike SampleScene, this does not need a running vision or the cached list: it finds
        /// every Start sampler in the scene and zeroes it regardless of sample index.
        /// </summary>
        public override void ResetEffects()
        {
            foreach (var x in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                var samp = x as IVisionSampler;
                if (samp != null && samp.GetSampleType() == VisionSampleType.Start)
                {
                    samp.Sample(0f);
                }
            }
            ServiceLocator.GetService<ICameraManager>().ResetCutsceneCameraValues();
        }

        /// <summary>
        /// Uses the cached sampler list and the _foundCount filter, so it does nothing while the
        /// list is empty, for example after StopVision.
        /// </summary>
        public override void ForceSampleStart(float value)
        {
            SampleScene(VisionSampleType.Start, value);
        }

        /// <summary>
        /// Pairs a hotspot's logic component with its VisionHotspotBehaviour in the scene, which
        /// holds the beacon and the player-distance influence.
        /// </summary>
        private class HotspotPair
        {
            public readonly VisionHotspotBehaviour Behaviour;
            public readonly IVisionHotspotComponent Component;

            public HotspotPair(IVisionHotspotComponent component, VisionHotspotBehaviour behaviour)
            {
                Component = component;
                Behaviour = behaviour;
            }
        }
    }
}
