/*
 * Exercises AutoAnimationController, which reads per-actor state configs. An animation with a
 * TargetState moves its actor into that state, a state's animations can play at random by Chance,
 * and a MasterAnimation property ties one actor's animation to another's. AddDoorPackage writes
 * the door and handle configs and their half-second clips, AddProp builds a prop the way the game
 * equips one, and LoadConfigs hands a prop the configs of its own actor. Tests call these in that
 * order, after writing the package and starting the game, and observe results through the bus's
 * started and stopped messages and the controller's callbacks.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.Animations.Config;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Characters
{
    public class AutoAnimationTests : IDisposable
    {
        /// <summary>
        /// From default, unlock leads to unlocked, and open leads from there to open. In open,
        /// swing has Chance 1 and no target state, so it is the animation that plays in that state.
        /// </summary>
        private const string DoorConfig = "{\"m_Script\":\"GalsaNia.Animations.Config.AutoAnimationConfig\",\"PackageName\":\"door\",\"BaseResourceName\":\"door\",\"Actor\":\"door\",\"States\":["
            + "{\"Name\":\"default\",\"Animations\":[{\"Name\":\"unlock\",\"Id\":1,\"TargetState\":\"unlocked\",\"Properties\":{\"Properties\":[]}}]},"
            + "{\"Name\":\"unlocked\",\"Animations\":[{\"Name\":\"open\",\"Id\":2,\"TargetState\":\"open\",\"Properties\":{\"Properties\":[]}}]},"
            + "{\"Name\":\"open\",\"Animations\":[{\"Name\":\"swing\",\"Id\":3,\"TargetState\":\"\",\"Properties\":{\"Properties\":[{\"Key\":\"Chance\",\"Value\":\"1\"}]}}]}]}";

        /// <summary>
        /// Turn names animation Id 2, the door's open, as its MasterAnimation.
        /// </summary>
        private const string HandleConfig = "{\"m_Script\":\"GalsaNia.Animations.Config.AutoAnimationConfig\",\"PackageName\":\"door\",\"BaseResourceName\":\"handle\",\"Actor\":\"handle\",\"States\":["
            + "{\"Name\":\"default\",\"Animations\":[{\"Name\":\"turn\",\"Id\":4,\"TargetState\":\"\",\"Properties\":{\"Properties\":[{\"Key\":\"MasterAnimation\",\"Value\":\"2\"}]}}]}]}";

        private readonly CharacterGame _game = new CharacterGame();

        public void Dispose()
        {
            _game.Dispose();
        }

        private void AddDoorPackage()
        {
            _game.AddPackageFile("door", "door_config.asset", DoorConfig);
            _game.AddPackageFile("door", "handle_config.asset", HandleConfig);
            // Each clip file sits under its config's BaseResourceName and lasts 0.5 seconds.
            foreach (var clip in new[] { "door/unlock", "door/open", "door/swing", "handle/turn" })
            {
                _game.AddPackageFile("door", clip + ".anim", "{\"length\":0.5}");
            }
        }

        // A prop as AssetFactory equips it: animator with the simple controller, animation player and animation controller.
        private AutoAnimationController AddProp(string actor)
        {
            var prop = _game.AddSceneObject(actor, Vector3.zero).gameObject;
            // The controller has no clips but declares the float parameter SpecialBlend.
            prop.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("SimpleController", new AnimationClip[0],
                new[] { new AnimatorControllerParameter { name = "SpecialBlend", type = AnimatorControllerParameterType.Float } });
            prop.AddComponent<SimpleMecanimAnimationPlayer>();
            var animations = prop.AddComponent<AutoAnimationController>();
            animations.actorNames = actor;
            return animations;
        }

        // As SceneManager feeds an animation controller on a scene change: the configs of its actor from the loaded package.
        private static void LoadConfigs(AutoAnimationController animations)
        {
            // Clearing first means a second call leaves the prop with the same configs rather than
            // adding them again.
            animations.ClearConfigs();
            // The filter on Actor gives the door only the door config and the handle only the
            // handle config, although both come from package door.
            animations.AddConfigs(ServiceLocator.GetService<IResourcePackageManager>().GetAssets<AutoAnimationConfig>("door", c => c.Actor == animations.actorNames));
        }

        [Fact]
        public void VisualStatePlaysTheTransitionChainCallsBackAfterItAndThenPlaysTheStatesRandomAnimation()
        {
            AddDoorPackage();
            _game.Start();
            var door = AddProp("door");
            LoadConfigs(door);
            var played = new List<string>();
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.Subscribe<AnimationStartedMessage>(m => played.Add("started " + m.AnimationName));
            bus.Subscribe<AnimationStoppedMessage>(m => played.Add("stopped " + m.AnimationName));
            AnimationResult? result = null;
            var start = Time.time;

            // Reaching open from default needs unlock and then open, at 0.5 seconds each, so the
            // callback comes after about one second; swing starts only after that.
            door.SetVisualState("open", r => result = r);
            Frames.Until(() => result.HasValue);

            Assert.Equal(AnimationResult.Success, result);
            Assert.Equal("open", door.CurrentStateName);
            Assert.Equal(new[] { "started unlock", "stopped unlock", "started open", "stopped open", "started swing" }, played);
            // 0.95 to 1.1 seconds covers the two half-second clips plus frame steps.
            Assert.InRange(Time.time - start, 0.95f, 1.1f);
        }

        [Fact]
        public void SlaveAnimationStartsWithItsMasterAfterTheConfigsAreReloaded()
        {
            AddDoorPackage();
            _game.Start();
            var door = AddProp("door");
            var handle = AddProp("handle");
            LoadConfigs(door);
            LoadConfigs(handle);
            // The door is set straight into unlocked, where open is the available animation.
            door.SetVisualState("unlocked", null, true);
            var stopped = new List<string>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<AnimationStoppedMessage>(m => stopped.Add(m.ActorName + " " + m.AnimationName));

            // The handle's configs are reloaded after the door's state has changed, which is the
            // case this test covers.
            LoadConfigs(handle);
            door.PlayAnimation("open");
            // Forty frames give both half-second clips time to end.
            Frames.Run(40);

            Assert.Contains("door open", stopped);
            // The handle never gets its own play call, so its turn can only have run together with
            // the door's open.
            Assert.Contains("handle turn", stopped);
        }

        [Fact]
        public void CharacterAbortsAQueuedAnimationWithoutAClipAndPlaysTheNextToItsEnd()
        {
            // Both shrug and wave are in david's default state, but only wave gets a clip file.
            _game.AddPackageFile("david", "david_config.asset", "{\"m_Script\":\"GalsaNia.Animations.Config.AutoAnimationConfig\",\"PackageName\":\"david\",\"BaseResourceName\":\"david\",\"Actor\":\"david\",\"States\":["
                + "{\"Name\":\"default\",\"Animations\":[{\"Name\":\"shrug\",\"Id\":7,\"TargetState\":\"\",\"Properties\":{\"Properties\":[]}},{\"Name\":\"wave\",\"Id\":8,\"TargetState\":\"\",\"Properties\":{\"Properties\":[]}}]}]}");
            _game.AddPackageFile("david", "david/wave.anim", "{\"length\":0.5}");
            _game.Start();
            var david = _game.AddCharacter("david", Vector3.zero).GetComponent<AutoAnimationController>();
            david.AddConfigs(ServiceLocator.GetService<IResourcePackageManager>().GetAssets<AutoAnimationConfig>("david"));
            // Two frames let the new character start before any animation is requested.
            Frames.Run(2);
            var results = new List<string>();

            david.PlayAnimation("shrug", r => results.Add("shrug " + r));
            Frames.Run(2);
            // Wave is requested two frames after shrug, which has no clip.
            david.PlayAnimation("wave", r => results.Add("wave " + r));
            Frames.Until(() => results.Contains("wave Success"));

            // The clipless shrug ends as Aborted and wave plays through to Success, in that order.
            Assert.Equal(new[] { "shrug Aborted", "wave Success" }, results);
        }

        [Fact]
        public void AnimationOriginIsTheStartOfTheReferenceAndNoneForAnUnknownAnimation()
        {
            _game.Start();
            // The config is built in code rather than loaded, so this test needs no package.
            var config = ScriptableObject.CreateInstance<AutoAnimationConfig>();
            var sit = new AutoAnimationAnimConfig { Name = "sit", Id = 5, Properties = new AutoAnimationPropertyCollection { Properties = new List<AutoAnimationProperty>() } };
            // pos_x runs from 1 at time 0 to 2 at time 1; the origin takes the start value, 1.
            sit.Reference = new AnimationReference { newFormat = true, pos_x = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 2f)) };
            // Rotation has only w = 1, which with the other components at zero is the identity.
            sit.Reference.qRot_w = new AnimationCurve(new Keyframe(0f, 1f));
            config.States = new List<AutoAnimationStateConfig> { new AutoAnimationStateConfig { Name = "default", Animations = new List<AutoAnimationAnimConfig> { sit } } };
            var chair = AddProp("chair");
            chair.AddConfigs(new[] { config });
            Vector3 position;
            Quaternion rotation;

            // The unset position curves come out as zero, giving (1, 0, 0).
            Assert.True(chair.GetAnimationOrigin("sit", out position, out rotation));
            Assert.Equal(new Vector3(1f, 0f, 0f), position);
            Assert.Equal(Quaternion.identity, rotation);
            // stand is not in any state, so the lookup returns false.
            Assert.False(chair.GetAnimationOrigin("stand", out position, out rotation));
        }
    }
}
