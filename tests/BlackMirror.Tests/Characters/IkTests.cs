/*
 * Drives a CharacterGame through real frames to check character IK components. One test has the
 * right-hand effector reach a named target pose and stay on the target as it moves, while a focus
 * controller blends the look-at weight up to a lamp and back down to zero. The other test checks
 * that an attachment controller, placed below an identified scene object, copies the pose of the
 * scene object it names. Each test starts the game itself, and Dispose tears it down after every
 * test.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Characters
{
    public class IkTests : IDisposable
    {
        private readonly CharacterGame _game = new CharacterGame();

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void HandReachesANamedPoseAndFollowsItWhileTheHeadBlendsToTheFocusAndBack()
        {
            _game.Start();
            var david = _game.AddSceneObject("david", Vector3.zero, typeof(FullBodyBipedIK), typeof(CharacterIkController), typeof(CharacterFocusController));
            var hand = new GameObject("hand_r").transform;
            hand.parent = david.transform;
            hand.localPosition = new Vector3(0.3f, 1f, 0f);
            // The hand transform is set as the right-hand effector's bone. Its world position is
            // what the test later reads as where the hand ended up.
            david.GetComponent<FullBodyBipedIK>().solver.GetEffector(FullBodyBipedEffector.RightHand).bone = hand;
            var cup = new GameObject("cup_handle").transform;
            cup.position = new Vector3(0.5f, 1.2f, 0.4f);
            var ik = david.GetComponent<CharacterIkController>();
            // MoveToPose looks poses up by this name, so "hold_cup" must match the string passed
            // to MoveToPose.
            ik.Poses.Add(new CharacterIkController.TargetPose { Name = "hold_cup", Transform = cup });
            var lamp = new GameObject("lamp").transform;
            lamp.position = new Vector3(2f, 2f, 2f);
            var look = david.GetComponent<LookAtIK>().solver;
            // One frame runs with the new setup before any focus or reach is requested.
            Frames.Run(1);

            david.GetComponent<CharacterFocusController>().Focus(lamp);
            var reach = ik.MoveToPose(FullBodyBipedEffector.RightHand, "hold_cup", 0.5f);
            Frames.Until(() => reach.IsDone);
            // After the reach completes, the cup moves by (-0.1, -0.1, 0.1). A hand still on it
            // after 60 frames (one second at 1/60 s) shows the hand follows the target and did not
            // just arrive once.
            cup.position = new Vector3(0.4f, 1.1f, 0.5f);
            Frames.Run(60);
            // These values are captured while focused, because Unfocus blends the look-at weight
            // back to 0 over the next 90 frames.
            var handOnCup = hand.position;
            var focusWeight = look.IKPositionWeight;
            var focus = look.IKPosition;
            david.GetComponent<CharacterFocusController>().Unfocus();
            Frames.Run(90);

            Assert.Equal(cup.position, handOnCup);
            Assert.Equal(1f, focusWeight);
            Assert.Equal(lamp.position, focus);
            Assert.Equal(0f, look.IKPositionWeight);
        }

        [Fact]
        public void AttachmentControllerBelowASceneObjectFollowsItsTargetOnceTheObjectIsIdentified()
        {
            _game.Start();
            var lamp = _game.AddSceneObject("lamp", new Vector3(3f, 0f, 0f));
            // The light is not parented to the lamp. Only the glow's TargetSceneObjectId "lamp"
            // ties the glow to it.
            var light = new GameObject("lamp_light").AddComponent<SceneObjectIdentifier>();
            light.AssetId = "lamp_light";
            var glow = new GameObject("glow").AddComponent<AttachmentController>();
            glow.TargetSceneObjectId = "lamp";
            glow.transform.parent = light.transform;

            // Inserting the identifier into the scene object map is the identification the test
            // name speaks of. The lamp is moved afterwards, so the single frame must copy its
            // current pose.
            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(light);
            lamp.transform.position = new Vector3(3f, 1f, 2f);
            lamp.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            Frames.Run(1);

            Assert.Equal(lamp.transform.position, glow.transform.position);
            Assert.Equal(lamp.transform.rotation, glow.transform.rotation);
        }
    }
}
