/*
 * Plays one sequence with a prop animation, a visual-state change and a camera animation. It
 * records every animation start and stop from the message bus. The stage writes clip files for the
 * three animations before the logic loads. The door and the camera are then built and identified
 * before the sequence plays. The asserts check the order of events, the door's final state and
 * that the cutscene camera took over.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Sequences
{
    public class AnimationTests : IDisposable
    {
        private const string Actions = @"
<action type=""Animation"" SceneObjectId=""obj_door"" AnimationName=""rattle""/>
<action type=""VisualState"" SceneObjectId=""obj_door"" VisualStateName=""open""/>
<action type=""CameraAnimation"" SceneObjectId=""cam_cutscene"" AnimationName=""pan""/>";

        /// <summary>
        /// The clip files use the "&lt;actor&gt;/&lt;name&gt;" keys that the configs below resolve
        /// to.
        /// </summary>
        private readonly SequenceStage _stage = new SequenceStage(SequenceStage.Sequence("seq_entrance", Actions), data => Scenery.Clips(data, "obj_door/rattle", "obj_door/opening", "cam_cutscene/pan"));

        public void Dispose()
        {
            _stage.Dispose();
        }

        [Fact]
        public void AnimationActionsEndWithTheirAnimationAndTheCameraAnimationOnceItStarts()
        {
            _stage.LoadLogic();
            var opening = Scenery.Animation("opening");
            // Marking "opening" as leading to state "open" is what lets the VisualState action
            // reach "open" by playing it.
            opening.TargetState = "open";
            var door = Scenery.Prop("obj_door", Vector3.zero);
            var animations = Scenery.Animated(door.gameObject, "obj_door", Scenery.Animation("rattle"), opening);
            // The "open" state has its own animation, so the controller can hold that state once
            // opening ends.
            animations.AddConfigs(new[] { Scenery.Config("obj_door", "open", Scenery.Animation("swing")) });
            var camera = new GameObject("cam_cutscene");
            // Built inactive so the CameraDirector already has its location id when activation
            // wakes its components.
            camera.SetActive(false);
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraDirector>().LocationIds.Add("cam_cutscene");
            camera.SetActive(true);
            Scenery.Animated(camera, "cam_cutscene", Scenery.Animation("pan"));
            Scenery.Identify(camera, "cam_cutscene");
            var played = new List<string>();
            var bus = ServiceLocator.GetService<IMessageBus>();
            bus.Subscribe<AnimationStartedMessage>(m => played.Add(m.AnimationName + " started"));
            bus.Subscribe<AnimationStoppedMessage>(m => played.Add(m.AnimationName + " stopped"));
            _stage.IdentifySceneObjects();

            _stage.Play("seq_entrance");
            Frames.Until(() => !_stage.Player.IsActive);

            // pan is never reported stopped: the sequence ends as soon as the camera animation
            // starts.
            Assert.Equal(new[] { "rattle started", "rattle stopped", "opening started", "opening stopped", "pan started" }, played);
            Assert.Equal("open", animations.CurrentStateName);
            var cameras = ServiceLocator.GetService<ICameraManager>();
            Assert.Equal(camera.GetComponent<CameraDirector>(), cameras.CurrentDirector);
            // The camera action leaves automatic camera changes switched off.
            Assert.False(cameras.AutomaticCameraChange);
        }
    }
}
