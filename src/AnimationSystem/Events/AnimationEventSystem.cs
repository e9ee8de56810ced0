/*
 * Tracks animation entities and publishes a bus message whenever an animator state's playback
 * passes the time of one of the entity's child events. CheckAnimationState is the entry point. The
 * first time it sees an id, it looks the entity up and stores that entity's events, sorted by
 * normalized time. On each later call with a changed time, CheckForEvents fires every event
 * between the previous and the current fraction of the cycle. A looping wrap first finishes the
 * old cycle up to 1 before the new one starts.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Entities;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Attributes;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events
{
    [InstantiateOnLoad]
    public class AnimationEventSystem : IAnimationEventSystem
    {
        public class TrackedAnimation
        {
            public Entity AnimationEntity;
            public int AnimationId;
            public AnimationEvent[] Events;
            public float normalizedTime;
            public float lastNormalizedTime;
        }

        private readonly Dictionary<int, TrackedAnimation> _trackedAnimations = new Dictionary<int, TrackedAnimation>();
        
        private readonly IEntityDatabase _entityDataBase;
        private IMessageBus _bus;
        public AnimationEventSystem(IEntityDatabase database, IUpdateProvider updateProvider, IMessageBus bus)
        {
            _entityDataBase = database;
            
            updateProvider.RegisterUpdate(FixedUpdate, UpdateType.LateUpdate, UpdatePriority.Normal, false);
            _bus = bus;
        }

        private void FixedUpdate(float dtime)
        {
        }

        public void RegisterAnimationForEvents(int animationEntityId)
        {
            var entity = _entityDataBase.GetEntityById(animationEntityId);
            if (entity != null)
            {
                RegisterAnimationForEvents(entity);
            }
        }
        
        public void RegisterAnimationForEvents(Entity animationEntity)
        {
            TrackedAnimation trackedAnimation = new TrackedAnimation();
            trackedAnimation.AnimationId = animationEntity.Id;
            trackedAnimation.AnimationEntity = animationEntity;
            trackedAnimation.Events = BuildEvents(animationEntity);
            // Starting at -1 means the first sampled time, even 0, differs from the stored value,
            // so it is processed.
            trackedAnimation.normalizedTime = -1;
            trackedAnimation.lastNormalizedTime = 0;
            // The indexer replaces any existing entry for this id, which resets its timing and
            // rebuilds its events.
            _trackedAnimations[animationEntity.Id] = trackedAnimation;
        }

        private AnimationEvent[] BuildEvents(Entity animationEntity)
        {
            int startFrame = animationEntity.GetIntProperty("StartFrame");
            int stopFrame = animationEntity.GetIntProperty("StopFrame");
            int durationInFrames = stopFrame - startFrame;

            var eventEntities = _entityDataBase.GetChildEntitiesOfType(animationEntity.Id, "Event");
            List<AnimationEvent> events = new List<AnimationEvent>();
            foreach (var eventEntity in eventEntities)
            {
                AnimationEvent animationEvent = BuildEvent(eventEntity, startFrame, durationInFrames);
                events.Add(animationEvent);
            }

            // Events are sorted in ascending order, so CheckForEvents can stop at the first event
            // that lies beyond the current time.
            return events.OrderBy(av => av.NormalizedTime).ToArray();
        }

        private AnimationEvent BuildEvent(Entity eventEntity, int startFrame, int durationInFrames)
        {
            var animationEvent = new AnimationEvent();
            animationEvent.EventId = eventEntity.Id;
            animationEvent.EventEntity = eventEntity;
            animationEvent.Type = eventEntity.GetStringProperty("Type");
            // Maps a frame to a fraction of the clip. For example, with StartFrame 10, StopFrame
            // 50 and Frame 30, the event sits at (30 - 10) / 40 = 0.5.
            animationEvent.NormalizedTime = (eventEntity.GetFloatProperty("Frame") - startFrame) / durationInFrames;
            return animationEvent;
        }

        public void CheckAnimationState(int animationId, AnimatorStateInfo info, IAnimationEventOutfitter animationOutfitter)
        {
            // Ids of zero or below are ignored.
            if (animationId > 0)
            {
                if (!_trackedAnimations.ContainsKey(animationId))
                {
                    RegisterAnimationForEvents(animationId);
                    // Registration adds an entry only when the database returns an entity, so an
                    // unknown id ends the call here.
                    if (!_trackedAnimations.ContainsKey(animationId))
                    {
                        return;
                    }
                }

                // The integer part of the animator's time counts completed loops. The modulo keeps
                // only the position in the current cycle, so 2.3 becomes 0.3.
                var normalizedTime = info.normalizedTime % 1;
                if(normalizedTime != _trackedAnimations[animationId].normalizedTime)
                {
                    // Detects a loop wrap. For example, if the stored time is 0.9 and the animator
                    // now reports 1.1 (fraction 0.1), the check first runs at time 1 so events in
                    // (0.9, 1] fire. Resetting last to 0 then lets events in (0, 0.1] fire below.
                    if (info.loop && info.normalizedTime >= 1 && normalizedTime < _trackedAnimations[animationId].normalizedTime)
                    {
                        _trackedAnimations[animationId].normalizedTime = 1;
                        CheckForEvents(_trackedAnimations[animationId], animationOutfitter);
                        _trackedAnimations[animationId].lastNormalizedTime = 0;
                    }
                    _trackedAnimations[animationId].normalizedTime = normalizedTime;
                    // Resetting last here lets events placed at exactly 0 fire through the special
                    // case in CheckForEvents.
                    if (normalizedTime == 0)
                    {
                        _trackedAnimations[animationId].lastNormalizedTime = 0;
                    }
                    CheckForEvents(_trackedAnimations[animationId], animationOutfitter);
                }
            }
        }

        /// <summary>
        /// Returns the dictionary's live value collection.
        /// </summary>
        public IEnumerable<TrackedAnimation> GetTrackedAnimations()
        {
            return _trackedAnimations.Values;
        }

        private void CheckForEvents(TrackedAnimation trackedAnimation, IAnimationEventOutfitter animationOutfitter)
        {
            foreach (var animationEvent in trackedAnimation.Events)
            {
                // An event at 0 can never pass the strict last < time test, so it fires only when
                // both the last and the current time are 0.
                if (trackedAnimation.lastNormalizedTime == 0 && trackedAnimation.normalizedTime == 0 && animationEvent.NormalizedTime == 0)
                {
                    ExecuteEvent(animationEvent, animationOutfitter);
                    continue;
                }
                if (trackedAnimation.lastNormalizedTime < animationEvent.NormalizedTime)
                {
                    if (animationEvent.NormalizedTime <= trackedAnimation.normalizedTime)
                    {
                        ExecuteEvent(animationEvent, animationOutfitter);
                    }
                    else
                    {
                        // The remaining events are later still, so none of them can fire on this
                        // call.
                        break;
                    }
                }
            }
            // The next call's window starts just after this time, so each event fires once per
            // pass.
            trackedAnimation.lastNormalizedTime = trackedAnimation.normalizedTime;
        }

        void ExecuteEvent(AnimationEvent animationEvent, IAnimationEventOutfitter animationOutfitter)
        {
            _bus.Publish(new AnimationEventMessage(this, animationEvent, animationOutfitter));
        }
    }
}
