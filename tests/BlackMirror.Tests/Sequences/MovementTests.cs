/*
 * Runs three movement sequences on two characters and checks the state each one leaves. seq_errand
 * restricts and resizes David, then walks him to the chair, sits him, turns him to the cup and
 * grabs it into his hold pose. It also moves Anna to her lean and on to the door, where she is
 * removed. seq_wander starts a run without waiting and stops it at once. seq_stroll is aborted
 * mid-run. After both, the Sneak restriction must still apply and movement_set must be false.
 * Every result is checked both on the components and in the character's asset custom data.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Sequence.Enums;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Sequences
{
    // Without root motion a character only reaches a pose that its last metre of path matches, so the targets are near.
    public class MovementTests : IDisposable
    {
        /// <summary>
        /// MessageTag at_chair names the one move whose completion message the test expects.
        /// </summary>
        private const string Errand = @"
<action type=""MovementRestriction"" SceneObjectId=""chr_david"" UsedMoveType=""Sneak"" MaxSpeedNormalized=""0.5""/>
<action type=""ChangeCharacterCollision"" SceneObjectId=""chr_david"" Radius=""1.5""/>
<action type=""MoveToPosition"" SceneObjectId=""chr_david"" TargetId=""pos_chair"" MessageTag=""at_chair""/>
<action type=""MoveAndPlay"" SceneObjectId=""chr_david"" AnimationName=""sit""/>
<action type=""Focus"" SceneObjectId=""chr_david"" TargetId=""obj_cup"" TurnTo=""true""/>
<action type=""IkGrab"" SceneObjectId=""chr_david"" TargetId=""obj_cup"" Duration=""0.4"" Effector=""RightHand"" TargetPose=""hold"" Result=""AttachTargetToEffector""/>
<action type=""MoveToAnimo"" SceneObjectId=""chr_anna"" AnimationName=""lean""/>
<action type=""MoveCloseTo"" SceneObjectId=""chr_anna"" TargetId=""pos_door"" TargetDistance=""2""/>
<action type=""MoveAndRemove"" SceneObjectId=""chr_anna"" TargetId=""pos_door"" RemoveDelay=""30""/>";

        private const string Wander = @"
<action type=""MoveToPosition"" SceneObjectId=""chr_david"" TargetId=""pos_far"" UsedMoveType=""Run"" WaitForComplete=""false""/>
<action type=""StopMove"" SceneObjectId=""chr_david""/>";

        /// <summary>
        /// chr_anna gets a SceneRepresentationComponent, so her removal can be checked in the asset
        /// pool as well as in the scene.
        /// </summary>
        private readonly SequenceStage _stage = new SequenceStage(
            SequenceStage.Sequence("seq_errand", Errand) + SequenceStage.Sequence("seq_wander", Wander)
            + SequenceStage.Sequence("seq_stroll", "<action type=\"MoveToPosition\" SceneObjectId=\"chr_david\" TargetId=\"pos_far\" UsedMoveType=\"Run\"/>")
            + "<asset id=\"chr_anna\"><component type=\"SceneRepresentationComponent\"/></asset>", data => Scenery.Clips(data, "chr_david/sit", "chr_anna/lean"));

        public void Dispose()
        {
            _stage.Dispose();
        }

        [Fact]
        public void MovementActionsWalkTurnGrabAndRestrictTheCharactersAndEndWhenTheyArrive()
        {
            _stage.LoadLogic();
            var david = Scenery.Identify(Scenery.Character("chr_david", Vector3.zero, Scenery.Animation("sit", new Vector3(0.6f, 0f, 0.9f), Quaternion.identity)), "chr_david");
            var anna = Scenery.Identify(Scenery.Character("chr_anna", new Vector3(2f, 0f, 0f), Scenery.Animation("lean", new Vector3(2.5f, 0f, 0.5f), Quaternion.identity)), "chr_anna");
            // The chair stands 0.6 m short of the sit pose at (0.6, 0, 0.9), which is within the
            // last metre of path.
            var chair = Scenery.Prop("pos_chair", new Vector3(0.6f, 0f, 0.3f));
            chair.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            var door = Scenery.Prop("pos_door", new Vector3(2.5f, 0f, 1.2f));
            Scenery.Prop("pos_far", new Vector3(0f, 0f, 20f));
            var cup = Scenery.Prop("obj_cup", new Vector3(0.8f, 1f, 1.2f));
            var hold = new GameObject("hold").transform;
            hold.SetParent(david.transform, false);
            hold.localPosition = new Vector3(0.2f, 1.2f, 0.3f);
            // Registers the "hold" pose that the IkGrab action names as its TargetPose.
            david.GetComponent<CharacterIkController>().Poses.Add(new CharacterIkController.TargetPose { Name = "hold", Transform = hold });
            var events = new List<string>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<MovementCompleteMessage>(m => events.Add(m.Tag + " " + m.Result));
            ServiceLocator.GetService<IMessageBus>().Subscribe<AnimationStoppedMessage>(m => events.Add(m.AnimationName + " played"));
            _stage.IdentifySceneObjects();

            _stage.Play("seq_errand");
            Frames.Until(() => !_stage.Player.IsActive);

            var movement = david.GetComponent<CharacterMovementController>();
            var data = ServiceLocator.GetService<AssetPool>().GetComponentById<IAssetCustomDataComponent>("chr_david");
            Assert.Equal(new[] { "at_chair Complete", "sit played" }, events);
            // David ends on the sit animation's origin, not on the chair he walked to.
            Assert.Equal(new Vector3(0.6f, 0f, 0.9f), david.transform.position);
            Assert.Equal(MoveType.Sneak, movement.CurrentMoveType);
            Assert.Equal(0.5f, movement.CurrentMaxSpeed);
            Assert.Equal(1.5f, movement.ObstacleRadius);
            // The restriction and collision values are also stored in David's custom data, so they
            // outlive the components.
            Assert.Equal("Sneak 0.5 1.5", data.GetData("move_type", "") + " " + data.GetData("max_speed", 0f) + " " + data.GetData("obstacle_radius", 0f));
            Assert.Equal(cup.transform, david.GetComponent<CharacterFocusController>().CurrentTarget);
            var hand = david.GetComponent<FullBodyBipedIK>().solver.GetEffector(FullBodyBipedEffector.RightHand);
            Assert.True(cup.IsAttachedTo(hand.bone));
            Assert.Equal(hold.position, hand.target.position);
            Assert.Equal("hold", data.GetData("ik_right_hand", ""));
            // Anna ends at the door itself, not 2 m from it, because MoveAndRemove follows
            // MoveCloseTo.
            Assert.True(Vector3.Distance(door.transform.position, anna.transform.position) < 0.01f);
            Assert.False(anna.IsVisible || ServiceLocator.GetService<AssetPool>().GetComponentById<ISceneRepresentationComponent>("chr_anna").Visible);

            _stage.Play("seq_wander");
            Frames.Until(() => !_stage.Player.IsActive);
            Assert.Equal(MoveType.Sneak, movement.CurrentMoveType);
            // A run started without waiting and then stopped leaves the earlier Sneak restriction
            // in place and clears movement_set.
            Assert.False(data.GetData("movement_set", true));

            var stroll = _stage.Play("seq_stroll");
            // Waits until the run has really taken over before aborting, so the abort has to undo
            // it.
            Frames.Until(() => movement.CurrentMoveType == MoveType.Run && data.GetData("movement_set", false));
            _stage.Player.AbortSequence(stroll);

            Assert.Equal(MoveType.Sneak, movement.CurrentMoveType);
            Assert.False(data.GetData("movement_set", true));
        }
    }
}
