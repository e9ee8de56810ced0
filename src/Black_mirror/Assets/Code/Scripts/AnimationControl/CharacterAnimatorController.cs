/*
 * Drives a character's Unity Animator, switching between locomotion driven by animator parameters
 * and queued one-off clips that are swapped into the override slots "SpecialA", "SpecialB" and
 * "SpecialA_blend". Callers write the requested state and movement values into ControlCommands and
 * enqueue playback items. Each Update pushes those values into the animator, reports active clips
 * to the animation event system, advances or completes the running item, and lets StateTransition
 * apply a changed requested state before the next ready item is dequeued and started. Awake must
 * run first because it wraps the animator's controller in an AnimatorOverrideController, which
 * OnDestroy and Destroy put back.
 */
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RootMotion.FinalIK;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl
{
	public class CharacterAnimatorController : MonoBehaviour, IAnimationPlayer, IAnimationEventOutfitter
	{
		/// <summary>
		/// Input written by callers through ControlCommands; State is the requested state, which
		/// only takes effect once StateTransition copies it into _state.
		/// </summary>
		public class ActorCommands
		{
			public float Move = 0.0f;
			public float Direction = 0.0f;
			public float Sidestep = 0.0f;
			/// <summary>
			/// StateTransition and StartAnimation divide this by the current state length to get a
			/// normalized CrossFade duration.
			/// </summary>
			public float BlendDuration = 0.0f;
			public float AnimSpeed;
			public ActorState State;
		}

		public enum ActorState
		{
			Inactive = 0,
			DefaultMotion = 1,
			PivotL = 2,
			PivotR = 3,
			Animation = 4,
		}

		/// <summary>
		/// State actually applied to the animator; it lags _input.State until StateTransition runs
		/// in Update.
		/// </summary>
		private ActorState _state = ActorState.Inactive;
		private Queue<AutoAnimationPlaybackItem> _queue;
		private AutoAnimationPlaybackItem _currentAnimation;
		/// <summary>
		/// Set through CurrentAnimationStateNameChanged. It starts null, so InputRequired reports
		/// true until a "default" name arrives, unless an item is pending.
		/// </summary>
		private string _currentAimationState = null;

		private RuntimeAnimatorController _controller;
		private AnimatorOverrideController _overrideController;

		private AnimatorControllerParameterCache _pCache = new AnimatorControllerParameterCache();
		private ActorCommands _input = new ActorCommands();
		private IAnimationEventSystem _animationEventSystem;

		/// <summary>
		/// Captured from _input.BlendDuration on entering Animation and reset to zero by
		/// StartAnimation; zero, or forced playback, makes the next start a hard Play instead of a
		/// crossfade.
		/// </summary>
		private float _nextAnimBlendDuration = 0.0f;

		public ActorState State
		{
			get { return _state; }
		}

		public AutoAnimationPlaybackItem CurrentAnimation
		{
			get { return _currentAnimation; }
		}

		public bool PlayingIdleVar
		{
			get
			{
				// True only when the running item's config carries DefaultIdleVariation with the
				// value 1.
				return _currentAnimation != null
					&& _currentAnimation.Config.Properties.HasProperty("DefaultIdleVariation")
					&& _currentAnimation.Config.Properties.GetProperty<int>("DefaultIdleVariation", 0) == 1;
			}
		}

		public Animator Animator
		{
			get { return _animator; }
		}

		private Animator _animator;
		private AnimationClip _prevClip = null;
		private Transform _rootTransform;
		/// <summary>
		/// Set once in Awake so SetParams writes SpecialBlend only when the controller defines that
		/// parameter.
		/// </summary>
		private bool _hasSpecialBlend;
		private Guid _updateGuid;
		/// <summary>
		/// Gates every write to the walk_into_pivot_L and walk_into_pivot_R bools.
		/// </summary>
		public bool HasPivotAnimations;

		private FullBodyBipedIK _ik;
		private Grounder _grounder;
		private CharacterMovementController _movementController;

		private Transform RootTransform
		{
			get 
			{
				if (_rootTransform == null)
				{
					// Lazily resolved; if the child is absent the field stays null and the lookup
					// repeats on the next access.
					_rootTransform = transform.FindChild("JNT_GRP/ROOT");
				}
				return _rootTransform;
			}
		}

		public ActorCommands ControlCommands
		{
			get { return _input; }
		}

		void Awake()
		{
			_animator = GetComponentInChildren<Animator>();
			_controller = _animator.runtimeAnimatorController;
			// The original controller goes under an override controller, so clips can be assigned
			// per slot without changing the shared controller asset.
			_overrideController = new AnimatorOverrideController();
			_overrideController.runtimeAnimatorController = _controller;
			_animator.runtimeAnimatorController = _overrideController;
			_queue = new Queue<AutoAnimationPlaybackItem>();
			_animationEventSystem = ServiceLocator.Instance.GetService<IAnimationEventSystem>();
			_hasSpecialBlend = _animator.parameters.Any(p => p.name == "SpecialBlend");

			// An animator set to AnimatePhysics is switched to Normal; other update modes are left
			// unchanged.
			if (_animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
			{
				_animator.updateMode = AnimatorUpdateMode.Normal;
			}

			_ik = GetComponent<FullBodyBipedIK>();
			_grounder = GetComponent<Grounder>();
			_movementController = GetComponent<CharacterMovementController>();
		}

		void Start()
		{
		}

		void OnDestroy()
		{
			var update = ServiceLocator.Instance.GetService<IUpdateProvider>();
			update.UnregisterUpdate(_updateGuid);

			//reset the animator
			if (_overrideController != null)
			{
				// Puts the animator back on the controller that the override wrapped.
				_animator.runtimeAnimatorController = _overrideController.runtimeAnimatorController;
				_overrideController = null;
			}

			_controller = null;
			_animator = null;
			_prevClip = null;
		}

		/// <summary>
		/// Destroy the remove this controller
		/// </summary>
		/// <param name="immediately">Whether to destroy immediately, or to only remove the override controller
		/// in which case we need to sync the controller state</param>
		internal void Destroy(bool immediately)
		{
			// With immediately true only the update registration is removed and the override stays
			// in place; with false the override is removed while keeping the animator's parameters
			// and layer states.
			var update = ServiceLocator.Instance.GetService<IUpdateProvider>();
			update.UnregisterUpdate(_updateGuid);

			if (!immediately)
			{
				//store the state; reset the controller; update; restore the state
				var infos = StoreToCacheAndGetStateInfo(_pCache, _animator);

				_animator.runtimeAnimatorController = _overrideController.runtimeAnimatorController;
				_overrideController = null;

				// Rebinds to the original controller without advancing time, so the restored
				// parameters and states apply to it.
				_animator.Update(0.0f);

				RestoreFromCacheAndPlay(_pCache, _animator, infos);
			}
		}

		public void ForceUpdate()
		{
			Update();
		}

		/// <summary>
		/// Public so ForceUpdate can run the same frame logic on demand.
		/// </summary>
		public void Update()
		{
			if (_animator == null)
			{
				return;
			}

			SetParams();

			//0 is our only layer atm
			AnimatorStateInfo stateInfo = _animator.IsInTransition(0) ? _animator.GetNextAnimatorStateInfo(0) : _animator.GetCurrentAnimatorStateInfo(0);

			// stateInfo is the target of a running transition or else the current state, so events
			// and progress follow where layer 0 is heading.
			CheckAnimationEvents(stateInfo);

			if (_state == ActorState.Animation)
			{
				if (CurrentAnimation != null)
				{
					float normalTime = 0.0f;
					// Progress is read only from the override states; in any other state
					// normalTime stays 0, so the item is not completed here and its reference is
					// applied at t = 0.
					if (stateInfo.IsName("SpecialA") || stateInfo.IsName("SpecialA_blend"))
					{
						normalTime = stateInfo.normalizedTime;
					}

					// For example normalizedTime 0.5 places the character at the midpoint of the
					// reference, while 1.02 completes the item.
					if (normalTime < 1.0f)
					{
						ApplyAnimationReference(normalTime, true);

						_input.State = ActorState.Animation;
					}
					else
					{
						// The requested state stays Animation, so StateTransition does not leave
						// it and the next queued item can start this same frame.
						_input.State = ActorState.Animation;
						CompleteCurrentAnimation();
					}
				}

				//no animation => get new once
				if (CurrentAnimation == null && AnimationPending)
				{
					_input.State = ActorState.Animation;
					//immediately start the next pending animation
					StartAnimation(Dequeue());
				}
			}
			else if (CurrentAnimation == null && AnimationPending)
			{
				// Outside Animation a ready item requests the switch; StateTransition below
				// applies it and the final block starts the item.
				_input.State = ActorState.Animation;
			}

			//if something changed then process it once acordingly
			StateTransition(_input.State);

			//start the next animation from the queue
			if (_state == ActorState.Animation && CurrentAnimation == null && AnimationPending)
			{
				StartAnimation(Dequeue());
			}

		}

		/// <summary>
		/// Collects clips of the current and, during a transition, the next state of layer 0, looks
		/// up each clip's config by name and reports configs with a positive Id.
		/// </summary>
		private void CheckAnimationEvents(AnimatorStateInfo info)
		{
			var clipinfos = new List<AnimatorClipInfo>();
			clipinfos.AddRange(_animator.GetCurrentAnimatorClipInfo(0));
			clipinfos.AddRange(_animator.GetNextAnimatorClipInfo(0));

			foreach (var clipInfo in clipinfos)
			{
				var aac = GetComponent<AutoAnimationController>();
				var ctrl = aac.TryGetAnimationConfig(clipInfo.clip.name);
				if (ctrl != null && ctrl.Id > 0 && IsValidEventAnimation(ctrl, info, clipInfo.weight, aac))
				{
					_animationEventSystem.CheckAnimationState(ctrl.Id, info, this);
				}
			}
		}

		private bool IsValidEventAnimation(AutoAnimationAnimConfig config, AnimatorStateInfo stateInfo, float weight, AutoAnimationController aac)
		{
			// Base configs count while their blend weight is above 0.1, so a clip fading out at
			// weight 0.05 fires no events.
			if (config.Properties.GetProperty<string>("Type", null) == "base" && weight > 0.1f)
			{
				//this is a config we have to check for events, also if we blend it may play some events of it
				return true;
			}
			else if (stateInfo.IsName("SpecialA") || stateInfo.IsName("SpecialA_blend"))
			{
				// Inside the override states only the config that the AutoAnimationController
				// lists as current is checked.
				return (config == aac.DebugInfo.CurrentAnimation);
			}

			return false;
		}

		/// <summary>
		/// SpecialBlend is written every call; other parameters only once the requested state has
		/// been applied, so StateTransition calls this again after updating _state.
		/// </summary>
		private void SetParams()
		{
			if (_hasSpecialBlend)
			{
				_animator.SetFloat("SpecialBlend", SpecialBlendFactor);
			}

			if (_state != _input.State)
			{
				return;
			}

			// Locomotion writes the movement floats and clears both pivot bools, which the pivot
			// states set but never reset.
			if (_state == ActorState.DefaultMotion)
			{
				_animator.SetFloat("move_Y", _input.Move);
				_animator.SetFloat("direction", _input.Direction);
				_animator.SetFloat("move_X", _input.Sidestep);

				if (HasPivotAnimations)
				{
					_animator.SetBool("walk_into_pivot_L", false);
					_animator.SetBool("walk_into_pivot_R", false);
				}
			}
			else if (_state == ActorState.PivotL)
			{
				if (HasPivotAnimations)
				{
					_animator.SetBool("walk_into_pivot_L", true);
				}
			}
			else if (_state == ActorState.PivotR)
			{
				if (HasPivotAnimations)
				{
					_animator.SetBool("walk_into_pivot_R", true);
				}
			}
		}

		private void NotifyStateChanged(ActorState oldState, ActorState newState) {
		}

		public void StateTransition(ActorState newState)
		{
			// Does nothing when the requested state equals the applied one.
			if (newState != _state)
			{
				if (_state == ActorState.Inactive)
				{
					// Leaving Inactive starts the default motion at a random normalized offset
					// between 0 and 1 and turns IK on.
					_animator.Play(GetDefaultMotionName(), 0, UnityEngine.Random.Range(0f, 1f));
					EnableIk();
				}

				if (_state == ActorState.Animation && CurrentAnimation != null)
				{
					// Leaving Animation completes the running item rather than aborting it.
					CompleteCurrentAnimation();
				}

				if (newState == ActorState.Animation)
				{
					_nextAnimBlendDuration = _input.BlendDuration;
				}

				if (newState == ActorState.DefaultMotion)
				{
					var length = _animator.GetCurrentAnimatorStateInfo(0).length;
					// A zero length falls back to 0.1 before the division below.
					if (length <= 0.0f)
					{
						length = 0.1f;
					}

					// When coming from a pivot or from locomotion no crossfade is issued.
					if (_state != ActorState.DefaultMotion && _state != ActorState.PivotL && _state != ActorState.PivotR)
					{
						// Duration and offset are both normalized by the state length:
						// BlendDuration 0.5 over a 2-second state gives 0.25 for each.
						_animator.CrossFade(GetDefaultMotionName(), _input.BlendDuration / length, 0, _input.BlendDuration / length);
					}
					
					EnableIk();
				}

				var oldState = _state;
				// _state must change before SetParams, which writes nothing while the applied and
				// requested states differ.
				_state = newState;

				SetParams();

				NotifyStateChanged(oldState, newState);
			}
		}

		/// <summary>
		/// Picks the locomotion state for the current move type; other types, or no movement
		/// controller, give "Default Motion".
		/// </summary>
		private string GetDefaultMotionName()
		{
			if (_movementController != null)
			{
				switch (_movementController.CurrentMoveType)
				{
					case MoveType.Run:
						return "Run Motion";
					case MoveType.Sneak:
						return "Sneak Motion";
					case MoveType.Crawl:
						return "Crawl Motion";
				}
			}

			return "Default Motion";
		}

		/// <summary>
		/// Places the animator object on the config's reference pose at normalized time t; with
		/// considerRootTransform the ROOT joint's local position and rotation are compensated so
		/// the joint rather than the object lands on the reference.
		/// </summary>
		private void ApplyAnimationReference(float t, bool considerRootTransform = false)
		{
			if (_currentAnimation.Config.HasReference)
			{
				var reference = _currentAnimation.Config.Reference;
				var position = reference.GetNormalizedReferencePosition(t);
				var rotation = reference.GetNormalizedReferenceRotation(t);

				if (considerRootTransform && RootTransform != null)
				{
					_animator.transform.position = position - RootTransform.localPosition;
					_animator.transform.rotation = rotation * Quaternion.Inverse(RootTransform.localRotation);
				}
				else
				{
					_animator.transform.position = position;
					_animator.transform.rotation = rotation;
				}
			}
		}

		private void DisableIk()
		{
			// Components are toggled only if present and not already in the target state.
			if (_ik != null && _ik.enabled)
			{
				_ik.enabled = false;
			}

			if (_grounder != null && _grounder.enabled)
			{
				_grounder.enabled = false;
			}
		}

		private void EnableIk()
		{
			if (_grounder != null && !_grounder.enabled)
			{
				_grounder.enabled = true;
			}
			if (_ik != null && !_ik.enabled)
			{
				_ik.enabled = true;
			}
		}

		public AutoAnimationPlaybackItem PendingAnimation {
			get
			{
				// Head of the queue whatever its state, or null when the queue is empty.
				return _queue.Count > 0 ? _queue.Peek() : null;
			}
		}

		public bool AnimationPending {
			get
			{
				// Only a Ready head counts, so a head that is not Ready holds back every item
				// behind it.
				return _queue.Count > 0 && _queue.Peek().State == AutoAnimationPlaybackState.Ready;
			}
		}

		public bool AnimationPossible
		{
			get
			{
				return _input.State == ActorState.Animation && _state == ActorState.Animation;
			}
		}

		/// <summary>
		/// A pending item means no input is needed; otherwise input is needed while Animation is
		/// both requested and applied or while the reported state name is not "default".
		/// </summary>
		public bool InputRequired
		{
			get
			{
				if (AnimationPending)
				{
					return false;
				}
				if (AnimationPossible)
				{
					return true;
				}
				if (_currentAimationState != "default")
				{
					return true;
				}
				return false;
			}
		}

		public float SpecialBlendFactor { get; set; }

		public void CurrentAnimationStateNameChanged(string stateName)
		{
			_currentAimationState = stateName;
		}

		public void Enqueue(AutoAnimationPlaybackItem anim)
		{
			_queue.Enqueue(anim);
		}

		/// <summary>
		/// Picks a random variant of default_idle; the integer Range excludes its upper bound, so
		/// with 3 variants the index is 0, 1 or 2, and choosing default_idle itself plays nothing.
		/// </summary>
		internal void PlayIdle()
		{
			var aacList = GetComponent<AutoAnimationController>();
			if (aacList != null)
			{
				var variants = aacList.GetAnimationVariants("default_idle");
				var variantCount = variants.Count();
				if (variantCount > 0)
				{
					var random = UnityEngine.Random.Range(0, variantCount);
					var variant = variants.ElementAt(random);
					if (variant != "default_idle")
					{
						aacList.PlayAnimation(variant, null, false);
					}
				}
			}
		}

		public AutoAnimationPlaybackItem Dequeue()
		{
			// Queue.Dequeue throws on an empty queue; the callers in Update check AnimationPending
			// first.
			return _queue.Dequeue();
		}

		public void ClearPendingAnimations()
		{
			// Each pending item is aborted before the queue is emptied.
			foreach (AutoAnimationPlaybackItem item in _queue)
			{
				item.Abort();
			}

			_queue.Clear();
		}

		public void CompleteCurrentAnimation()
		{
			if (_currentAnimation != null)
			{
				_currentAnimation.Complete();
				// The finished clip is kept so the next StartAnimation can place it in SpecialB.
				_prevClip = _currentAnimation.Clip;
				_currentAnimation = null;
			}
		}

		private void AbortCurrentAnimation()
		{
			if (_currentAnimation != null)
			{
				_currentAnimation.Abort();
				_prevClip = _currentAnimation.Clip;
				_currentAnimation = null;
			}
		}

		/// <summary>
		/// Reassigning override clips disturbs the animator, so parameters and layer states are
		/// captured, the clips swapped, and the states replayed before the new clip is played or
		/// crossfaded on layer 0.
		/// </summary>
		private void StartAnimation(AutoAnimationPlaybackItem anim)
		{
			if (anim.Clip == null)
			{
				//we can not begin a clip without data attached
				Debug.LogWarning(anim.Config.Name + " doesnt have a clip!");
				// An item without a clip is aborted and _currentAnimation is left as it was.
				anim.Abort();
				return;
			}

			// SpecialBlendFactor is reset only when the base clip changes, so repeating the same
			// clip keeps the blend.
			if (anim.Clip != _prevClip)
			{
				//reset the blend wehen using a different base clip
				SpecialBlendFactor = 0.0f;
			}

			//store whats going on before changing the clip;
			//so we know the clip how it needs to be played manually
			//and can apply it after update moved things around
			_pCache.Store(_animator);

			// At most the first two layers are captured and replayed.
			int layerCount = Math.Min(_animator.layerCount, 2);

			var stateInfos = new AnimatorStateInfo[layerCount];
			for (int i = 0; i < layerCount; i++)
			{
				stateInfos[i] = _animator.GetCurrentAnimatorStateInfo(i);
			}

			// Layer 0's length normalizes the crossfade: a 0.3-second blend over a 1.5-second
			// state gives 0.2.
			var length = stateInfos[0].length;

			_currentAnimation = anim;

			//override the clip
			_overrideController["SpecialA"] = _currentAnimation.Clip;
			if (_prevClip != null)
			{
				// A layer that was playing SpecialA is replayed in SpecialB below, so it continues
				// showing the old clip instead of jumping to the new one.
				_overrideController["SpecialB"] = _prevClip;
			}

			var blendAnim = _currentAnimation as AutoAnimationBlendPlaybackItem;
			if (blendAnim != null)
			{
				_overrideController["SpecialA_blend"] = blendAnim.BlendClip;
			}

			//apply override; but dont progress any time and thus change anything actual
			_animator.Update(0.0f);

			//now apply recorded changes
			_pCache.Restore();

			//and replay the states; since the clip changed
			//we have to rebind them by hand
			for (int i = 0; i < layerCount; i++)
			{
				if (stateInfos[i].IsName("SpecialA"))
				{
					_animator.Play("SpecialB", i, stateInfos[i].normalizedTime);
				}
				else
				{
					_animator.Play(stateInfos[i].fullPathHash, i, stateInfos[i].normalizedTime);
				}
			}

			_animator.speed = 1.0f;

			var stateName = _currentAnimation is AutoAnimationBlendPlaybackItem ? "SpecialA_blend" : "SpecialA";
			
			// Zero-time updates apply each step without advancing animation time.
			_animator.Update(0.0f);

			if (_nextAnimBlendDuration <= 0.0f || _currentAnimation.ForcedPlayback)
			{
				_animator.Play(stateName, 0, 0.0f);
			}
			else
			{
				_animator.CrossFade(stateName, _nextAnimBlendDuration / length, 0, 0);
			}

			_animator.Update(0.0f);

			// The blend duration is used once per entry into Animation.
			_nextAnimBlendDuration = 0.0f;
			_currentAnimation.Start();

			// Configs with OverrideIK turn FullBodyBipedIK and Grounder off while they play; all
			// others turn them on.
			if (_currentAnimation.Config.Properties.GetBoolProperty("OverrideIK", false))
			{
				DisableIk();
			}
			else
			{
				EnableIk();
			}

			// The start pose is applied without root compensation, unlike the per-frame call in
			// Update.
			ApplyAnimationReference(0.0f);

			AnimatorStateInfo stateInfo;
			if (_animator.IsInTransition(0))
			{
				stateInfo = _animator.GetNextAnimatorStateInfo(0);
			}
			else
			{
				stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
			}

			// Events are checked right away so the first frame of the new clip is reported.
			CheckAnimationEvents(stateInfo);
		}

		/// <summary>
		/// Unlike StartAnimation this captures every layer, and RestoreFromCacheAndPlay replays
		/// them all.
		/// </summary>
		private AnimatorStateInfo[] StoreToCacheAndGetStateInfo(AnimatorControllerParameterCache pCache, Animator animator)
		{
			pCache.Store(animator);
			var infos = new AnimatorStateInfo[animator.layerCount];
			for (int i = 0; i < animator.layerCount; i++)
			{
				infos[i] = animator.GetCurrentAnimatorStateInfo(i);
			}

			return infos;
		}

		private void RestoreFromCacheAndPlay(AnimatorControllerParameterCache pCache, Animator animator, AnimatorStateInfo[] stateInfos)
		{
			pCache.Restore(animator);
			for (int i = 0; i < animator.layerCount; i++)
			{
				animator.Play(stateInfos[i].fullPathHash, i, stateInfos[i].normalizedTime);
			}

			animator.Update(0.0f);
		}

		public IEnumerable<string> GetActorId()
		{
			return GetComponent<SceneObjectIdentifier>().ValidIds;
		}

		public IEnumerable<string> GetAudioActorId()
		{
			var id =  GetComponent<SceneObjectIdentifier>();
			// An empty audio actor name falls back to the general actor ids.
			return string.IsNullOrEmpty(id.AudioActctorName) ? GetActorId() : new List<string> { id.AudioActctorName };
		}

		public Vector3 GetPostion(string boneName)
		{
			return GetTrackablePosition(boneName).position;
		}

		/// <summary>
		/// Returns the named bone when found, else the object's own transform, including for an
		/// empty name.
		/// </summary>
		public Transform GetTrackablePosition(string boneName)
		{
			if (!string.IsNullOrEmpty(boneName))
			{
				var bone = GameObjectUtil.GetByName(gameObject.transform, boneName, false);
				if (bone != null)
				{
					return bone;
				}
			}
			return gameObject.transform;
		}
	}
}
