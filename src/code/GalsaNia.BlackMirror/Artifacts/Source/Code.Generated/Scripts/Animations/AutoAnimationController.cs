/*
 * Drives an IAnimationPlayer on the same object from state-based configs: configs are merged into
 * a state collection, one state is current, and the player is fed either requested animations or
 * filtered random picks from the current state. Awake registers with the batched updater and
 * initializes from a sibling player and located services; until Initialize runs the component
 * stays disabled and requests fail. PlayAnimation and SetVisualState move between states, directly
 * or through transition animations, clearing the player's queue before enqueuing. Player callbacks
 * publish start and stop messages and refill the queue when the player needs input, and slave
 * animations start when their master's start message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations.Config;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;

namespace GalsaNia.Animations
{
    public class AutoAnimationController : MonoBehaviour, IAnimationPlaybackContext, IAnimationProvider
    {
        /// <summary>
        /// Created by Initialize and rebuilt from scratch by ClearConfigs.
        /// </summary>
        private AutoAnimationStateCollection _states;
        /// <summary>
        /// Null until Initialize; after that, SetCurrentState and ClearConfigs fall back to an
        /// empty state for unknown names instead of leaving it null.
        /// </summary>
        private AutoAnimationStateItem _currentState;

        private IAnimationPlayer _player;
        private IAnimationResourceProvider _resourceProvider;
        private IAutoAnimationFilter _filter;

        //only use this for editor-defined animation controller
        public List<AutoAnimationConfig> configs = new List<AutoAnimationConfig>();
        public string defaultStateName = "default";
        /// <summary>
        /// Copied into every start and stop message this controller publishes.
        /// </summary>
        public string actorNames = string.Empty;

        private bool _isInitialized;
        /// <summary>
        /// Set by SetAnimationPending and cleared by PlayAnimation and SetVisualState; while set,
        /// random picks are limited to abortable animations, so the awaited request can interrupt
        /// them through IsInterruptable.
        /// </summary>
        private bool _animationPending;
        /// <summary>
        /// Maps a master animation id to the name of the animation that starts with it; a non-empty
        /// map means the bus subscription from CheckSlaveAnimations is active.
        /// </summary>
        private Dictionary<int, string> _slaveAnimations = new Dictionary<int, string>();

        public string CurrentStateName
        {
            get { return _currentState != null ? _currentState.Name : string.Empty; }
        }

        public float SpecialBlendFactor
        {
            get { return _player.SpecialBlendFactor; }
            set { _player.SpecialBlendFactor = value; }
        }
        
        private event VisualStateChangedHandler VisualStateChanged;
        
        public bool HasValidAnimations
        {
            get
            {
                // The filter draws a random number, so repeated reads may differ, and a draw of
                // exactly zero reports false even for a state with playable animations.
                return _currentState != null && _filter.FilterAnimations(this, _currentState.Animations) != null;
            }
        }

        /// <summary>
        /// Only a running animation whose config is not Abortable blocks interruption; an empty
        /// player or a finished animation always allows it.
        /// </summary>
        public bool IsInterruptable
        {
            get
            {
                if(_player.CurrentAnimation == null)
                {
                    return true;
                }

                if(_player.CurrentAnimation.State == AutoAnimationPlaybackState.Done)
                {
                    return true;
                }

                if(!_player.CurrentAnimation.Config.Abortable)
                {
                    return false;
                }

                return true;
            }
        }
        
        public bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
        }
        
        public IAnimationPlayer AnimationPlayer
        {
            get
            {
                return _player;
            }
        }
        
        public AutoAnimationDebugInfo DebugInfo
        {
            get
            {
                return new AutoAnimationDebugInfo(this, _states, _player);
            }
        }

        /// <summary>
        /// Registration happens before the player check, so a controller without an
        /// IAnimationPlayer is still registered but stays disabled until Initialize is called with
        /// a player from elsewhere.
        /// </summary>
        public void Awake()
        {
            BatchedAutoAnimationControllerUpdater.Register(this);
            
            // Kept disabled until the last step of Initialize; PlayAnimation and SetVisualState
            // report Failed while disabled.
            enabled = false;
            
            var player = GetComponent<IAnimationPlayer>();
            
            if(player == null)
            {
                return;
            }
            
            var provider = ServiceLocator.Instance.GetService<IAnimationResourceProvider>();
            var filter = ServiceLocator.Instance.GetService<IAutoAnimationFilter>();
            
            Initialize(player, provider, filter);
        }
        
        public void OnDestroy()
        {
            BatchedAutoAnimationControllerUpdater.Unregister(this);

            // Clearing the player turns later StopAnimation calls into no-ops.
            _player = null;
            
            var bus = ServiceLocator.GetService<IMessageBus>();
            // Drops every bus subscription of this controller, including the master-animation
            // listener.
            bus.UnsubscribeAll(this);
        }

        public void RegisterVisualStateChangedHandler(VisualStateChangedHandler handler)
        {
            this.VisualStateChanged += handler;
        }

        public void UnregisterVisualStateChangedHandler(VisualStateChangedHandler handler)
        {
            this.VisualStateChanged -= handler;
        }

        /// <summary>
        /// A second call only re-enables the component and ignores its arguments. On the first call
        /// the default state is entered without notifying VisualStateChanged handlers.
        /// </summary>
        public void Initialize(IAnimationPlayer player, IAnimationResourceProvider resources, IAutoAnimationFilter filter)
        {
            if(_isInitialized)
            {
                this.enabled = true;
                return;
            }
            
            this._player = player;
            this._resourceProvider = resources;
            this._filter = filter;
            this._states = new AutoAnimationStateCollection();

            // Every entry is already in configs, so the list is only read here and not changed
            // while it is enumerated.
            AddConfigs(configs);
            SetCurrentState(defaultStateName, false);
            _isInitialized = true;
            
            // Set enabled to true last, as otherwise nothing works if the implementor disabled us.
            this.enabled = true;
        }
        
        /// <summary>
        /// Resets everything derived from configs: slave mapping, bus subscriptions, states and the
        /// player's queue.
        /// </summary>
        public void ClearConfigs()
        {
            _slaveAnimations.Clear();
            configs.Clear();
            
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.UnsubscribeAll(this);
            
            _states = new AutoAnimationStateCollection();

            if(_currentState != null)
            {
                // The current state keeps its name as an empty state, so CurrentStateName is
                // unchanged.
                _currentState = _states.CreateEmptyState(_currentState.Name);
            }

            _player.ClearPendingAnimations();
            // The running animation is completed last, once nothing is left queued behind it.
            StopAnimation();
        }
        
        /// <summary>
        /// Null lists and null entries are skipped. Every entry goes to the state collection, but a
        /// config already in configs is neither added again nor rescanned for slave animations.
        /// </summary>
        public void AddConfigs(IEnumerable<AutoAnimationConfig> additionals)
        {
            if(additionals == null)
            {
                return;
            }
            
            foreach(var additional in additionals)
            {
                if(additional == null)
                {
                    continue;
                }

                _states.AddConfig(additional);
                
                if(!configs.Contains(additional))
                {
                    configs.Add(additional);
                    CheckSlaveAnimations(additional);
                }
            }
        }

        /// <summary>
        /// Only animations carrying a MasterAnimation property are examined; master ids of zero or
        /// below are ignored.
        /// </summary>
        private void CheckSlaveAnimations(AutoAnimationConfig config)
        {
            foreach(var stateConfig in config.States)
            {
                foreach(var anim_ in stateConfig.Animations.Where(anim => anim.Properties.HasProperty("MasterAnimation")))
                {
                    try
                    {
                        int masterAnimationId = anim_.Properties.GetProperty("MasterAnimation", -1);

                        if(masterAnimationId <= 0)
                        {
                            continue;
                        }

                        // The subscription is made once, when the first mapping is added;
                        // ClearConfigs empties the map and unsubscribes, so the next mapping
                        // subscribes again. Its filter passes only messages whose AnimationId is a
                        // mapped master.
                        if(_slaveAnimations.Count == 0)
                        {
                            var bus = ServiceLocator.GetService<IMessageBus>();
                            bus.Subscribe<AnimationStartedMessage>(OnMasterAnimationStarted, msg => _slaveAnimations.ContainsKey(msg.AnimationId));
                        }
                            
                        // A later slave for the same master replaces the earlier name.
                        _slaveAnimations[masterAnimationId] = anim_.Name;
                    }
                    catch(FormatException)
                    {
                        // A property that cannot be read as an integer is logged with its raw
                        // value and skipped.
                        UnityEngine.Debug.LogWarning("MasterAnimation ID '" + anim_.Properties.GetProperty("MasterAnimation", "NO DATA") + "' could not be set!", config);
                    }
                }
            }
        }

        public IEnumerable<string> GetAnimationVariants(string animationName)
        {
            return _states.GetAnimationVariants(animationName);
        }
        
        public bool HasAnimation(string animationName)
        {
            return _states.HasAnimation(animationName);
        }
        
        public void StopAnimation()
        {
            if(_player != null)
            {
                _player.CompleteCurrentAnimation();
            }
        }

        /// <summary>
        /// Switches toward the state holding the animation, with no callback; the animation itself
        /// is not enqueued here.
        /// </summary>
        public void SetAnimationPending(string animationName)
        {
            _animationPending = true;

            var state = _states.GetStateContainingAnimation(animationName);
            
            if(state != null && state != _currentState)
            {
                SetVisualState(state.Name, null);
            }
        }
        
        private void OnMasterAnimationStarted(AnimationStartedMessage msg)
        {
            // Slaves play immediately, completing whatever this controller is playing, even a
            // non-abortable animation.
            PlayAnimation(_slaveAnimations[msg.AnimationId], null, true);
        }
        
        /// <summary>
        /// The current animation is completed before the enabled check, so even a disabled
        /// controller stops it when immediate or interruptable. A disabled controller or an unknown
        /// name reports Failed; otherwise the queue is cleared, the state switched if needed and
        /// the animation enqueued.
        /// </summary>
        public void PlayAnimation(string animationName, AnimationCompleteCallback onComplete = null, bool immediately = false)
        {
            if(immediately || IsInterruptable)
            {
                _player.CompleteCurrentAnimation();
            }

            if(!enabled)
            {
                if(onComplete != null)
                {
                    onComplete.Invoke(AnimationResult.Failed);
                }
                return;
            }

            if(!_states.HasAnimation(animationName))
            {
                UnityEngine.Debug.LogWarning(string.Format("Animation '{0}' is unknown at '{1}'", animationName, this.name), this);
                if(onComplete != null)
                {
                    onComplete.Invoke(AnimationResult.Failed);
                }
                return;
            }
            
            ClearPendingAnimations();
            
            // make sure we're in the right state
            if(_currentState == null)
            {
                // HasAnimation passed above, so a state containing the animation exists here.
                var state = _states.GetStateContainingAnimation(animationName);
                SetCurrentState(state.Name);
            }
            else if(!_currentState.HasAnimation(animationName))
            {
                // Going through SetVisualState can enqueue transition animations, which then play
                // before the requested one.
                SetVisualState(_states.GetStateNameContainingAnimation(animationName), null, immediately);
            }
            
            var anim = _states.GetAnimation(animationName);
            EnqueueAnimation(anim, immediately, onComplete);

            _animationPending = false;
        }
        
        /// <summary>
        /// Already in the target state reports Success at once and an unknown state reports Failed.
        /// With no current state, or with force, the state switches immediately, reports Success
        /// and forces a random animation of the new state. Otherwise the path from FindTransition
        /// is enqueued, or the state switches directly when there is none.
        /// </summary>
        public void SetVisualState(string targetState, AnimationCompleteCallback onComplete = null, bool force = false)
        {
            if(force || IsInterruptable)
            {
                _player.CompleteCurrentAnimation();
            }
            
            if(!enabled)
            {
                if(onComplete != null)
                {
                    onComplete.Invoke(AnimationResult.Failed);
                }
                return;
            }
            
            if(_currentState != null && _currentState.Name == targetState)
            {
                if(onComplete != null)
                {
                    onComplete.Invoke(AnimationResult.Success);
                }
                return;
            }
            
            if(!_states.HasState(targetState))
            {
                if(onComplete != null)
                {
                    onComplete.Invoke(AnimationResult.Failed);
                }
                return;
            }

            ClearPendingAnimations();

            if(_currentState == null || force)
            {
                SetCurrentState(targetState);

                if(onComplete != null)
                {
                    onComplete.Invoke(AnimationResult.Success);
                }

                EnqueueRandomAnimation(true);
            }
            else
            {
                // With transitions, _currentState is not changed here; it changes when a started
                // animation carries a TargetState, see AnimationStarted.
                var plays = _states.FindTransition(_currentState.Name, targetState);
            
                if(plays == null)
                {
                    SetCurrentState(targetState);
                    if(onComplete != null)
                    {
                        onComplete.Invoke(AnimationResult.Success);
                    }
                }
                else
                {
                    //enqueue
                    for(int p = 0; p < plays.Length; p++)
                    {
                        var play = plays[p];

                        // With three transition animations the callback is attached only to index
                        // 2, the last one.
                        EnqueueAnimation(play, false, p == plays.Length - 1 ? onComplete : null);
                    }
                }
            }
            
            _animationPending = false;
        }
        
        /// <summary>
        /// Acts only on a name change, so repeated calls with the current name neither notify
        /// handlers nor inform the player.
        /// </summary>
        private void SetCurrentState(string stateName, bool notify = true)
        {
            if(_currentState == null || _currentState.Name != stateName)
            {
                _currentState = _states.GetState(stateName);
                
                if(_currentState == null)
                {
                    // An unknown name still becomes current, as an empty state.
                    _currentState = _states.CreateEmptyState(stateName);
                }
                
                if(notify && VisualStateChanged != null)
                {
                    VisualStateChanged.Invoke(this, stateName);
                }

                _player.CurrentAnimationStateNameChanged(stateName);
            }
        }
        
        public bool GetAnimationOrigin(string name, out Vector3 pos, out Quaternion rot)
        {
            var anim = _states.GetAnimation(name);
            
            if(anim != null && anim.HasReference)
            {
                // The origin is the reference pose at time 0, in whichever layout the reference
                // uses.
                pos = anim.Reference.GetReferencePosition(0f);
                rot = anim.Reference.GetReferenceRotation(0f);
                return true;
            }

            pos = Vector3.zero;
            rot = Quaternion.identity;
            return false;
        }

        void IAnimationPlaybackContext.AnimationStarted(AutoAnimationPlaybackItem item)
        {
            // The target state is applied before the start message is published, so bus
            // subscribers reading CurrentStateName already see the new state.
            if(!string.IsNullOrEmpty(item.Config.TargetState))
            {
                SetCurrentState(item.Config.TargetState);
            }
            
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.Publish(new AnimationStartedMessage(this, item, actorNames));
        }
        
        void IAnimationPlaybackContext.AnimationDone(AutoAnimationPlaybackItem item)
        {
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.Publish(new AnimationStoppedMessage(this, item.Config.Id, item.Config.Name, actorNames));
            
            // After publishing, the queue is refilled with a random pick if the player reports
            // needing input.
            if(_player.InputRequired)
            {
                EnqueueRandomAnimation();
            }
        }

        /// <summary>
        /// Same refill as AnimationDone, checked on each batched update so an idle player is
        /// refilled even without a done callback.
        /// </summary>
        public void BatchedUpdate()
        {
            bool inputRequired = _player.InputRequired;
            if(inputRequired)
            {
                EnqueueRandomAnimation();
            }
        }

        /// <summary>
        /// Builds a playback item from a random pick of the named state without enqueuing it or
        /// attaching a callback; null when the state is unknown or the filter picks nothing.
        /// </summary>
        public AutoAnimationPlaybackItem GetValidAnimation(string state)
        {
            var animState = _states.GetState(state);

            if(animState == null)
            {
                return null;
            }

            var animConfig = _filter.FilterAnimations(this, animState.Animations);

            if(animConfig == null)
            {
                return null;
            }

            var anim = new AutoAnimationPlaybackItem(animConfig, this, _resourceProvider, null);
            return anim;
        }

        public AutoAnimationPlaybackItem GetAnimation(string name)
        {
            var animConfig = _states.GetAnimation(name);

            if(animConfig == null)
            {
                return null;
            }

            var anim = new AutoAnimationPlaybackItem(animConfig, this, _resourceProvider, null);
            return anim;
        }

        public AutoAnimationAnimConfig TryGetAnimationConfig(string name)
        {
            return _states.TryGetAnimation(name);
        }

        private void EnqueueRandomAnimation(bool forcePlayback = false)
        {
            // _filter is null before Initialize, so nothing is enqueued then.
            if(_filter == null)
            {
                return;
            }

            if(_currentState != null)
            {
                AutoAnimationAnimConfig anim = null;
                if(_animationPending)
                {
                    // While a request is pending, only abortable animations are candidates.
                    anim = _filter.FilterAnimations(this, _currentState.Animations.Where(a => a.Abortable));
                }
                else
                {
                    anim = _filter.FilterAnimations(this, _currentState.Animations);
                }

                if(anim != null)
                {
                    EnqueueAnimation(anim, forcePlayback, null);
                }
            }
        }

        private void EnqueueAnimation(AutoAnimationAnimConfig anim, bool forcedPlayback, AnimationCompleteCallback callback)
        {
            AutoAnimationPlaybackItem playbackItem;
            // A positive blend pair id looks up the partner config by id, and the blend item loads
            // its clip.
            if(anim.BlendPairAnimationId > 0)
            {
                playbackItem = new AutoAnimationBlendPlaybackItem(anim, _states.GetAnimationById(anim.BlendPairAnimationId), this, _resourceProvider, callback);
            }
            else
            {
                playbackItem = new AutoAnimationPlaybackItem(anim, this, _resourceProvider, callback);
            }
            playbackItem.ForcedPlayback = forcedPlayback;

            _player.Enqueue(playbackItem);

            if(forcedPlayback)
            {
                // Forced items also trigger an immediate player update.
                _player.ForceUpdate();
            }
        }

        private void ClearPendingAnimations()
        {
            _player.ClearPendingAnimations();
        }
    }
}
