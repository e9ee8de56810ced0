/*
 * Turns animation events received over the message bus into sound playback at a position. The
 * constructor subscribes to AnimationEventMessage, and each message is routed by its event type
 * string. "step" events pick a sound from the contact type name, the actor ids and the nav-mesh
 * area under the contact bone. "characterevent" events pick a sound from an event id and the
 * actor's audio ids. Both paths look the id up in the character sound settings read from the
 * global audio settings at construction, take optional prefab and mixer overrides from the event
 * entity, and log instead of playing when no id is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations.Entities;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using AnimationEvent = GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events.AnimationEvent;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem
{
    public class StepSoundModule: AbstractAudioModule
    {
        private CharacterAudioSettings _characterAudioSettings;
        private IEntityDatabase _db;

        public StepSoundModule(ISoundManager soundManager, AudioModuleAudioSettings settings,
            GlobalAudioSettings audioSettings, IAudioResourceProvider resourceProvider, IMessageBus bus, IEntityDatabase db) :
            base(soundManager, settings, audioSettings, resourceProvider)
        {
            _db = db;
            // The handler runs for each AnimationEventMessage published after this module is
            // constructed.
            bus.Subscribe<AnimationEventMessage>(OnAnimationEventMessage);
            _characterAudioSettings = audioSettings.CharacterAudioSettings;
        }

        /// <summary>
        /// makes it possible for the animation system to notify the audio systems about audio related events
        /// </summary>
        /// <param name="message"></param>
        private void OnAnimationEventMessage(AnimationEventMessage message)
        {
            var animationEvent = message.AnimationEvent;
            var outfitter = message.AnimationEventOutfitter;
            // The comparison is case-sensitive string equality, and any type other than these two
            // is ignored.
            switch (animationEvent.Type)
            {
                case "step":
                    HandleStepAnimationEvent(animationEvent, outfitter);
                    break;
                case "characterevent":
                    HandleCharacterEventAnimatioEvent(animationEvent, outfitter);
                    break;
            }
        }


        /// <summary>
        /// make a step sound
        /// </summary>
        /// <param name="animationEvent"></param>
        /// <param name="animationOutfitter"></param>
        private void HandleStepAnimationEvent(AnimationEvent animationEvent, IAnimationEventOutfitter animationOutfitter)
        {
            // Bone and contact type are stored as entity ids and turned into names through the
            // database; the bone name picks the position and the type name becomes the sound type.
            var sourceBoneID = animationEvent.EventEntity.GetStringProperty("ContactSourceBone", string.Empty);
            var sourceBoneName = _db.GetNameById(sourceBoneID);
            var eventType = animationEvent.EventEntity.GetStringProperty("ContactSourceType", null);
            var eventName = _db.GetNameById(eventType);
            var postion = animationOutfitter.GetPostion(sourceBoneName);

            // forced properties from templates
            var prefab       = animationEvent.EventEntity.GetStringProperty("audioPrefab", null);
            var mixerName    = animationEvent.EventEntity.GetStringProperty("mixerGroup", null);

            var soundType = eventName;

            // determine the ground area from the nav mesh near the position
            var groundLayerMask = 1;
            NavMeshHit hit;
            // The mask starts at 1 and is replaced by the area mask of the nearest nav-mesh point
            // within 0.5 units, searching all areas; if no point is that close, mask 1 goes into
            // the lookup.
            if (NavMesh.SamplePosition(postion, out hit, 0.5f, NavMesh.AllAreas))
            {
                groundLayerMask = hit.mask;
            }

            // The outfitter's actor ids are passed in order with "default" appended last, so
            // actors ["hero"] become ["hero", "default"].
            var determinedSoundId = GetSoundIdForStepEvent(soundType, GetStepSoundActorIds(animationOutfitter.GetActorId()).ToArray(), groundLayerMask);
            if (!string.IsNullOrEmpty(determinedSoundId))
            {
                PlaySoundAtPosition(determinedSoundId, prefab, mixerName, postion);
            }
            else
            {
                // A missing step sound is logged at info level with the type name, its id, the
                // actor ids and the mask used.
                Debug.Log("[STEPSOUND] no soundId found for '" + soundType + " (id: "  + eventType + ")' on '" + string.Join(", ", animationOutfitter.GetActorId().ToArray()) + "' (mask: " + groundLayerMask + ")");
            }
        }



        private void HandleCharacterEventAnimatioEvent(AnimationEvent animationEvent,
            IAnimationEventOutfitter animationOutfitter)
        {
            // get source of event
            var eventId = animationEvent.EventEntity.GetStringProperty("eventId", "NOT SET");
            // Character events have no contact bone, so the position is asked for with an empty
            // bone name.
            var postion = animationOutfitter.GetPostion(string.Empty);
            // Unlike step events, these ids come from GetAudioActorId and get no "default" entry
            // appended.
            var evenSoundId = GetSoundIdForCharacterEvent(eventId, animationOutfitter.GetAudioActorId().ToArray());
            var prefab = animationEvent.EventEntity.GetStringProperty("audioPrefab", null);
            var mixerName = animationEvent.EventEntity.GetStringProperty("mixerGroup", null);

            if (!string.IsNullOrEmpty(evenSoundId))
            {
                PlaySoundAtPosition(evenSoundId, prefab, mixerName, postion);
            }
            else
            {
                Debug.LogWarning("[STEPSOUND] no soundId found for event '" + eventId + "' on '" + animationOutfitter.GetActorId() + "'");
            }
        }

        /// <summary>
        /// helper that returns a pool of sound actor ids
        /// </summary>
        /// <param name="validIds"></param>
        /// <returns></returns>
        private IEnumerable<string> GetStepSoundActorIds(IEnumerable<string> validIds)
        {
            // Lazy iterator that yields the ids in input order and then "default" once, so an
            // empty input yields only "default".
            foreach (var id in validIds)
            {
                yield return id;
            }
            // Add default as fallback
            yield return "default";
        }

        private string GetSoundIdForStepEvent(string eventId, string[] actorIds, int groundLayerMask)
        {
            return _characterAudioSettings.characterSounds.GetGroundSoundId(eventId, groundLayerMask, actorIds);
        }

        private string GetSoundIdForCharacterEvent(string eventId, string[] actorIds)
        {
            return _characterAudioSettings.characterSounds.GetEventSoundId(eventId, actorIds);
        }
    }

}
