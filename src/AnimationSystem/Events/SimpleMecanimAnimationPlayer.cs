/*
 * Plays queued animation items on a child Animator by swapping each item's clip into the SpecialA
 * state of an override controller that wraps the animator's own controller; a blend item's second
 * clip goes into SpecialA_blend. Callers enqueue items. Each Update finishes the current item once
 * its state has played through or the animator has left both states, then starts the queue head
 * only when that item reports Ready. While either state is active, the animation event system is
 * told the current state, with this player passed as the outfitter that supplies actor ids and
 * positions.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations.Entities;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.Animations
{
    public class SimpleMecanimAnimationPlayer : MonoBehaviour, IAnimationPlayer, IAnimationEventOutfitter
    {
        private Animator _animator;
        private RuntimeAnimatorController _controller;
        /// <summary>
        /// Created in Awake and put in place of the animator's controller, so assigning clips to
        /// its SpecialA slots changes what those states play.
        /// </summary>
        private AnimatorOverrideController _overrideController;
        /// <summary>
        /// The head is only dequeued once it is Ready, so a head item that never becomes Ready
        /// holds back every item behind it.
        /// </summary>
        private Queue<AutoAnimationPlaybackItem> _queue = new Queue<AutoAnimationPlaybackItem>();

        private AnimatorControllerParameterCache _pCache = new AnimatorControllerParameterCache();

        /// <summary>
        /// Set in Awake when the controller declares a SpecialBlend parameter; Update writes
        /// SpecialBlendFactor only when this is true.
        /// </summary>
        private bool _hasSpecialBlend;

        private AutoAnimationPlaybackItem _currentAnimation;

        public AutoAnimationPlaybackItem CurrentAnimation
        {
            get { return _currentAnimation; }
        }

        public AutoAnimationPlaybackItem PendingAnimation
        {
            get { return _queue.Count > 0 ? _queue.Peek() : null; }
        }

        public bool InputRequired
        {
            // True as soon as the queue is empty, even while a current animation is still playing.
            get { return _queue.Count == 0; }
        }

        public float SpecialBlendFactor { get; set; }

        public void Enqueue(AutoAnimationPlaybackItem anim)
        {
            _queue.Enqueue(anim);
        }

        public void ClearPendingAnimations()
        {
            // Aborts only the items still waiting; the current animation is left to finish.
            foreach (AutoAnimationPlaybackItem item in _queue)
            {
                item.Abort();
            }
            _queue.Clear();
        }

        public void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
            _controller = _animator.runtimeAnimatorController;

            if (_controller != null)
            {
                // Creates an override controller
                _overrideController = new AnimatorOverrideController();
                _overrideController.runtimeAnimatorController = _controller;

                _animator.runtimeAnimatorController = _overrideController;

                _queue = new Queue<AutoAnimationPlaybackItem>();

                _hasSpecialBlend = _animator.parameters.Any(p => p.name == "SpecialBlend");
            }
            else
            {
                Debug.LogWarning("SimpleMecanimAnimationPlayer '" + name + "' has no animator controller!", this);
            }
        }

        public void OnDestroy()
        {
            _animator.runtimeAnimatorController = null;
            _overrideController = null;
            _controller = null;
            _animator = null;
        }

        public void ForceUpdate()
        {
            Update();
        }

        public void Update()
        {
            if(_currentAnimation != null)
            {
                // Only layer 0 is checked. Because the main clip is set to play once and the blend
                // clip to loop, normalizedTime reaching 1 completes a plain item after one pass
                // and a blend item after its first cycle. Leaving both states completes the item
                // at once.
                AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
                var repeating = false;
                if(info.IsName("SpecialA") || info.IsName("SpecialA_blend"))
                {
                    ServiceLocator.Instance.GetService<IAnimationEventSystem>()
                        .CheckAnimationState(_currentAnimation.Config.Id, info, this);

                    if (info.normalizedTime < 1)
                    {
                        repeating = true;
                    }
                }

                if(!repeating)
                    CompleteCurrentAnimation();
            }

           
            // Runs after the completion above, so one item can finish and the next one start in
            // the same frame.
            if(_currentAnimation == null && _queue.Count > 0 && _queue.Peek().State == AutoAnimationPlaybackState.Ready)
            {
                StartNextAnimation();
            }

            // This is delay dependent, we need to stall the specialblend override until the animator is properly initialized
            if (_hasSpecialBlend && _animator.isInitialized)
            {
                _animator.SetFloat("SpecialBlend", SpecialBlendFactor);
            }
        }

        private void StartNextAnimation()
        {
            _currentAnimation = _queue.Dequeue();

            // couldnt load the file
            if(_currentAnimation.Clip == null)
            {
                // The item is dropped as aborted, and nothing else starts until the next Update.
                Debug.LogError(_currentAnimation.Config.Name + " is missing the clip!");
                _currentAnimation.Abort();
                _currentAnimation = null;
                return;
            }

            // A blend item matches only when both its Clip and its BlendClip are already in the
            // slots. A match skips the swap and the blend factor reset, and the state just
            // restarts at time 0.
            bool isSameClip = _currentAnimation.Clip == _overrideController["SpecialA"];
            if (_currentAnimation is AutoAnimationBlendPlaybackItem)
            {
                isSameClip = isSameClip && _overrideController["SpecialA_blend"] == (_currentAnimation as AutoAnimationBlendPlaybackItem).BlendClip;
            }

            if(!isSameClip)
            {
                SpecialBlendFactor = 0.0f;


                // Parameter values are cached before the slot assignments and put back after the
                // Update(0) that applies them.
                _pCache.Store(_animator);

                _overrideController["SpecialA"] = _currentAnimation.Clip;
                _currentAnimation.Clip.wrapMode = WrapMode.Once;

                if (_currentAnimation is AutoAnimationBlendPlaybackItem)
                {
                    _overrideController["SpecialA_blend"] = (_currentAnimation as AutoAnimationBlendPlaybackItem).BlendClip;
                    _overrideController["SpecialA_blend"].wrapMode = WrapMode.Loop;
                }

                _animator.Update(0.0f);
                _pCache.Restore(_animator);
            }

            if (_currentAnimation is AutoAnimationBlendPlaybackItem)
            {
                // Both branches play on layer 0 from normalized time 0.
                _animator.Play("SpecialA_blend", 0, 0.0f);
            }
            else
            {
                _animator.Play("SpecialA", 0, 0.0f);
            }

            if(!isSameClip)
            {
                _animator.Update(0.0f);
                _animator.Update(0.0f);
            }

            _currentAnimation.Start();
            // Reports the new state right away, in addition to the reports Update makes each
            // frame.
            ServiceLocator.Instance.GetService<IAnimationEventSystem>()
                .CheckAnimationState(_currentAnimation.Config.Id, _animator.GetCurrentAnimatorStateInfo(0), this);
        }

        /// <summary>
        /// The next queued item does not start here; it starts on the following Update or
        /// ForceUpdate.
        /// </summary>
        public void CompleteCurrentAnimation()
        {
            if(_currentAnimation != null)
            {
                _currentAnimation.Complete();
                _currentAnimation = null;

                if(_queue.Count == 0)
                {
                    // With the slots emptied, the next item started never matches them and always
                    // goes through the full swap.
                    _overrideController["SpecialA"] = null;
                    _overrideController["SpecialA_blend"] = null;
                }
            }
        }

        public void CurrentAnimationStateNameChanged(string stateName)
        {
        }

        public IEnumerable<string> GetActorId()
        {
            return GetComponent<SceneObjectIdentifier>().ValidIds;
        }

        public IEnumerable<string> GetAudioActorId()
        {
            var identifier = GetComponent<SceneObjectIdentifier>();
            // An empty audio actor name falls back to the regular actor ids; otherwise only that
            // name is returned.
            if (string.IsNullOrEmpty(identifier.AudioActctorName))
                return GetActorId();
            return new string[] { identifier.AudioActctorName };
        }

        /// <summary>
        /// Ignores boneName and returns the root object's position; GetTrackablePosition likewise
        /// returns the root transform for any bone.
        /// </summary>
        public Vector3 GetPostion(string boneName)
        {
            return gameObject.transform.position;
        }

        public Transform GetTrackablePosition(string boneName)
        {
            return gameObject.transform;
        }
    }
}
