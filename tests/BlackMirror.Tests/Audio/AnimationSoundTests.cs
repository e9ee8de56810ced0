using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class AnimationSoundTests : IDisposable
    {
        // An animation of frames 0-100 with an sfx event at the right hand, a step on the left foot and a character event,
        // the bones and the contact type as entities, as the exported entity files of a package hold them.
        private const string Entities = @"<entities>
  <entity id='100' systemname='wave' type='animation'><property key='StartFrame' value='0' type='int'/><property key='StopFrame' value='100' type='int'/></entity>
  <entity id='101' systemname='sfx' type='Event'><property key='Owner' value='100' type='EntityReference'/><property key='Type' value='sfx' type='string'/>
    <property key='Frame' value='10' type='float'/><property key='audioId' value='sfx@cloth' type='string'/><property key='ContactSourceBone' value='200' type='EntityReference'/></entity>
  <entity id='102' systemname='step' type='Event'><property key='Owner' value='100' type='EntityReference'/><property key='Type' value='step' type='string'/>
    <property key='Frame' value='20' type='float'/><property key='ContactSourceBone' value='201' type='EntityReference'/><property key='ContactSourceType' value='300' type='EntityReference'/></entity>
  <entity id='103' systemname='breath' type='Event'><property key='Owner' value='100' type='EntityReference'/><property key='Type' value='characterevent' type='string'/>
    <property key='Frame' value='30' type='float'/><property key='eventId' value='breath' type='string'/></entity>
  <entity id='200' systemname='hand_R' type='bone'><property key='Name' value='hand_R' type='string'/></entity>
  <entity id='201' systemname='foot_L' type='bone'><property key='Name' value='foot_L' type='string'/></entity>
  <entity id='300' systemname='walk' type='contacttype'><property key='Name' value='walk' type='string'/></entity>
</entities>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void AnimationEventsPlayTheirSoundsAtTheBonesAndStepsFallBackToTheDefaultCharacter()
        {
            var game = new AudioGame();
            game.AddFile(AudioGame.PackageBundle, "wave_entities.xml", Encoding.UTF8.GetBytes(Entities));
            game.AddClip(AudioGame.PackageBundle, "cloth", 1f);
            game.AddClip(AudioGame.PackageBundle, "step_default", 1f);
            game.AddClip(AudioGame.PackageBundle, "breath", 1f);
            game.AddClip(AudioGame.PackageBundle, "cutscene", 1f);
            game.Start();
            game.Characters.characterSounds.characters.Add(Character("default", null, "walk", "sfx@step_default"));
            game.Characters.characterSounds.characters.Add(Character("player", "breath", null, null));
            var player = game.AddPlayer("player", new Vector3(0, 0, 5));
            Bone(player.transform, "hand_R", new Vector3(0.5f, 1.2f, 0));
            Bone(player.transform, "foot_L", new Vector3(-0.1f, 0, 0));
            var animation = ServiceLocator.GetService<IAnimationEventSystem>();
            var controller = player.GetComponent<CharacterAnimatorController>();

            animation.CheckAnimationState(100, new AnimatorStateInfo(0, 0, 0.5f, 2f), controller);
            var played = AudioGame.Playing();
            Frames.Run(70);
            game.Sound.BlockSfxPlayback(game.Sound.PlaySound("sfx@cutscene", null, null));
            animation.CheckAnimationState(100, new AnimatorStateInfo(0, 0, 0f, 2f), controller);
            animation.CheckAnimationState(100, new AnimatorStateInfo(0, 0, 0.5f, 2f), controller);

            Assert.Equal(new[] { "breath at " + new Vector3(0, 0, 5), "cloth at " + new Vector3(0.5f, 1.2f, 5), "step_default at " + new Vector3(-0.1f, 0, 5) }, played);
            Assert.Equal(new[] { "breath", "cutscene", "step_default" }, AudioGame.Playing().Select(p => p.Substring(0, p.IndexOf(' '))));
        }

        private static CharacterAudioSettings.CharacterSoundSettings Character(string name, string eventSound, string stepEvent, string stepSound)
        {
            var character = new CharacterAudioSettings.CharacterSoundSettings
            {
                name = name,
                eventSounds = new List<CharacterAudioSettings.EventSoundEntry>(),
                localizedEventSounds = new List<CharacterAudioSettings.LocalizedEventSoundEntry>(),
                StepSoundEntries = new List<CharacterAudioSettings.StepSoundEntry>()
            };
            if (eventSound != null)
            {
                character.eventSounds.Add(new CharacterAudioSettings.EventSoundEntry { SoundEvent = eventSound, SoundId = "sfx@" + eventSound });
            }
            if (stepEvent != null)
            {
                var ground = new CharacterAudioSettings.GroundStepSoundEntry { Mask = 1, SoundId = stepSound };
                character.StepSoundEntries.Add(new CharacterAudioSettings.StepSoundEntry { SoundEvent = stepEvent, GroundStepSoundEntries = new[] { ground } });
            }
            return character;
        }

        private static void Bone(Transform character, string name, Vector3 localPosition)
        {
            var bone = new GameObject(name).transform;
            bone.SetParent(character, false);
            bone.localPosition = localPosition;
        }
    }
}
