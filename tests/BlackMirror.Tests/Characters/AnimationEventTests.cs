/*
 * Checks that animation events exported with the entity data reach the message bus as
 * AnimationEventMessage, carrying the event's normalized time. Each test writes a resource package
 * through CharacterGame, starts the game so the entity database and package are loaded, then
 * collects the published times. The first test drives a real play through AutoAnimationController
 * and checks that an attachment event moves the key onto David's hand. The second calls
 * IAnimationEventSystem.CheckAnimationState directly with two animator states to cover a loop
 * wrap.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Characters
{
    public class AnimationEventTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own copy of the game
        /// data, which Dispose deletes.
        /// </summary>
        private readonly CharacterGame _game = new CharacterGame();

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void AttachmentEventAtHalfTheAnimationAttachesTheKeyToDavidsHand()
        {
            // Animation entity 1 spans frames 0 to 30; key, David and hand_r are entities 201, 202
            // and 203, which the event refers to by id.
            _game.AddPackageFile("desk", "desk.xml", "<export>"
                + "<entity id=\"1\" systemname=\"desk_pick\" type=\"animation\"><property key=\"StartFrame\" value=\"0\"/><property key=\"StopFrame\" value=\"30\"/></entity>"
                + "<entity id=\"201\" systemname=\"key\" type=\"prop\"><property key=\"Name\" value=\"key\"/></entity>"
                + "<entity id=\"202\" systemname=\"david\" type=\"actor\"><property key=\"Name\" value=\"david\"/></entity>"
                + "<entity id=\"203\" systemname=\"hand\" type=\"node\"><property key=\"Name\" value=\"hand_r\"/></entity></export>");
            // The event references animation 1 and names the key as source, David as target and
            // hand_r as target node. It sits at frame 15 of 30, which is normalized time 0.5.
            _game.AddPackageFile("desk", "events.json", "{\"Entities\":[{\"Id\":301,\"Name\":\"take_key\",\"RootTemplateName\":\"Event\",\"Referencing\":[1],\"Properties\":["
                + "{\"Name\":\"Type\",\"Value\":\"attachment\"},{\"Name\":\"Frame\",\"Value\":\"15\"},{\"Name\":\"SourceID\",\"Value\":\"201\"},"
                + "{\"Name\":\"TargetID\",\"Value\":\"202\"},{\"Name\":\"TargetNode\",\"Value\":\"203\"}]}]}");
            // The config's pick animation carries Id 1, which ties it to animation entity 1 and so
            // to its events.
            _game.AddPackageFile("desk", "desk_config.asset", "{\"m_Script\":\"GalsaNia.Animations.Config.AutoAnimationConfig\",\"PackageName\":\"desk\","
                + "\"BaseResourceName\":\"desk\",\"Actor\":\"desk\",\"States\":[{\"Name\":\"default\",\"Animations\":[{\"Name\":\"pick\",\"Id\":1,\"TargetState\":\"\",\"Properties\":{\"Properties\":[]}}]}]}");
            // A one-second clip, so normalized time 0.5 falls half a second after play starts.
            _game.AddPackageFile("desk", "desk/pick.anim", "{\"length\":1}");
            _game.Start();
            var key = _game.AddSceneObject("key", Vector3.zero);
            var hand = new GameObject("hand_r").transform;
            // The hand sits one unit above David, who stands at (2, 0, 0), so its world position
            // is (2, 1, 0).
            hand.parent = _game.AddSceneObject("david", new Vector3(2f, 0f, 0f)).transform;
            hand.localPosition = new Vector3(0f, 1f, 0f);
            var desk = _game.AddSceneObject("desk", Vector3.zero).gameObject;
            desk.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("SimpleController", new AnimationClip[0], null);
            desk.AddComponent<SimpleMecanimAnimationPlayer>();
            var animations = desk.AddComponent<AutoAnimationController>();
            animations.actorNames = "desk";
            animations.AddConfigs(ServiceLocator.GetService<IResourcePackageManager>().GetAssets<AutoAnimationConfig>("desk"));
            var events = new List<float>();
            // Only the normalized time is kept, so the assertion checks both how many events came
            // and where each fell.
            ServiceLocator.GetService<IMessageBus>().Subscribe<AnimationEventMessage>(m => events.Add(m.AnimationEvent.NormalizedTime));
            var start = Time.time;

            animations.PlayAnimation("pick");
            Frames.Until(() => events.Count > 0);
            var eventTime = Time.time - start;
            // One more frame runs before the key's position is read.
            Frames.Run(1);

            Assert.Equal(new[] { 0.5f }, events);
            // The upper bound leaves 0.05 seconds for the frame on which the event is noticed.
            Assert.InRange(eventTime, 0.5f, 0.55f);
            Assert.Equal(new Vector3(2f, 1f, 0f), key.transform.position);
        }

        [Fact]
        public void LoopingAnimationPublishesTheEventsOnBothSidesOfItsLoopPoint()
        {
            // Walk spans frames 0 to 20, so the two steps at frames 1 and 19 give normalized times
            // 0.05 and 0.95.
            _game.AddPackageFile("walk", "walk.xml", "<export><entity id=\"1\" systemname=\"walk\" type=\"animation\">"
                + "<property key=\"StartFrame\" value=\"0\"/><property key=\"StopFrame\" value=\"20\"/></entity></export>");
            _game.AddPackageFile("walk", "events.json", "{\"Entities\":["
                + "{\"Id\":2,\"Name\":\"step_l\",\"RootTemplateName\":\"Event\",\"Referencing\":[1],\"Properties\":[{\"Name\":\"Frame\",\"Value\":\"1\"}]},"
                + "{\"Id\":3,\"Name\":\"step_r\",\"RootTemplateName\":\"Event\",\"Referencing\":[1],\"Properties\":[{\"Name\":\"Frame\",\"Value\":\"19\"}]}]}");
            _game.Start();
            var events = new List<float>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<AnimationEventMessage>(m => events.Add(m.AnimationEvent.NormalizedTime));
            var animations = ServiceLocator.GetService<IAnimationEventSystem>();

            // Two checks for animation 1: the first state is at normalized time 0.5, the second at
            // 1.2, past the loop point.
            animations.CheckAnimationState(1, new AnimatorStateInfo(0, 0, 0.5f, 1f, true), null);
            animations.CheckAnimationState(1, new AnimatorStateInfo(0, 0, 1.2f, 1f, true), null);

            // The first check passes only step_l. The second goes from 0.5 past 0.95 and wraps to
            // 0.2, passing step_r and then step_l again, in that order.
            Assert.Equal(new[] { 0.05f, 0.95f, 0.05f }, events);
        }
    }
}
