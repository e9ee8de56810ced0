/*
 * Plays sounds in response to animation messages on the message bus. When an animation starts, the
 * audio configured for it plays at the controller's position. An sfx animation event plays the
 * event's audioId with its mixer group and audio prefab properties at the position of the bone
 * named in the event. Any playback registered with AddBlock suppresses both paths until it reports
 * Done, and finished blocks are pruned on each timed update.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;
using AnimationEvent = GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events.AnimationEvent;

namespace GalsaNia.Audio
{
	public class EventSoundAudioModule : AbstractAudioModule
	{
		private List<AudioPlaybackItem> _blockckingPlaybacks = new List<AudioPlaybackItem>();
		private IAnimationResourceProvider _animResources;

		public EventSoundAudioModule(ISoundManager soundManager, AudioModuleAudioSettings settings, GlobalAudioSettings globalSettings, IResourceManager resourceManager, IAudioResourceProvider resourceProvider, IMessageBus bus) : base(soundManager, settings, globalSettings, resourceProvider)
		{
			bus.Subscribe<AnimationEventMessage>(OnAnimationEvent);
			bus.Subscribe<AnimationStartedMessage>(OnAnimationStarted);
		}
		
		/// <summary>
		/// The provider is fetched from the service locator on first use and then cached.
		/// </summary>
		protected IAnimationResourceProvider AnimationResources
		{
			get
			{
				if (_animResources == null)
				{
					_animResources = ServiceLocator.GetService<IAnimationResourceProvider>();
				}
				return _animResources;
			}
		}

		public void AddBlock(AudioPlaybackItem item)
		{
			_blockckingPlaybacks.Add(item);
		}

		public override void TimedUpdate(float dt)
		{
			base.TimedUpdate(dt);
			// A block is dropped once its item is Done; a paused blocking item keeps blocking
			// indefinitely.
			_blockckingPlaybacks.RemoveAll(i => i.Done);
		}

		private void OnAnimationStarted(AnimationStartedMessage msg)
		{
			if (IsBlocked)
			{
				return;
			}
			// Only starts sent by an AutoAnimationController produce sound; other senders are
			// ignored.
			var aac = msg.Sender as AutoAnimationController;
			if (aac != null)
			{
				var clip = AnimationResources.GetAudio(msg.Playback.Config);
				if (clip != null)
				{
					var source = GetItem(string.Empty);
					source.Activate(clip, aac.transform.position);
				}
			}
		}

		private void OnAnimationEvent(AnimationEventMessage msg)
		{
			var type = msg.AnimationEvent.Type;
			// Event types other than sfx are ignored.
			switch (type)
			{
				case "sfx":
					HandleSfxAnimationEvent(msg.AnimationEvent, msg.AnimationEventOutfitter);
					break;
			}
		}

		/// <summary>
		/// Handles the <c>sfx</c> animation event.
		/// </summary>
		/// <param name="animationEvent">The animation event.</param>
		/// <param name="animationEventOutfitter">The animation event outfitter of the animation.</param>

		private void HandleSfxAnimationEvent(AnimationEvent animationEvent, IAnimationEventOutfitter animationEventOutfitter)
		{
			if (IsBlocked)
			{
				return;
			}
			var mixerName = animationEvent.EventEntity.GetStringProperty("mixerGroup", null);
			var prefabName = animationEvent.EventEntity.GetStringProperty("audioPrefab", null);

			var mixer = GetChannel(mixerName);
			// The bone id is mapped to a name through the entity database, and the outfitter
			// returns that bone's current position as the play point.
			var source = animationEventOutfitter.GetPostion(ServiceLocator.GetService<GalsaNia.Animations.Entities.IEntityDatabase>().GetNameById(animationEvent.EventEntity.GetStringProperty("ContactSourceBone", null)));
			var id = animationEvent.EventEntity.GetStringProperty("audioId", null);

			PlaySoundAtPosition(id, prefabName, mixerName, source);
		}

		private bool IsBlocked
		{
			get { return _blockckingPlaybacks.Count > 0; }
		}
	}
}
