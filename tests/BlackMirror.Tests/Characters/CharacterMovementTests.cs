/*
 * Checks CharacterMovementController on a character built by CharacterGame. MoveTo must end at the
 * requested position and rotation and report its result both to its callback and as a
 * MovementCompleteMessage carrying the move's tag. A TurnTo issued during a move must end that
 * move as aborted, with exactly one tagged message.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Characters
{
    public class CharacterMovementTests : IDisposable
    {
        private readonly CharacterGame _game = new CharacterGame();

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void MoveToWalksToTheExactPoseAndReportsTheTaggedCompletion()
        {
            _game.Start();
            var mover = _game.AddCharacter("david", Vector3.zero).GetComponent<CharacterMovementController>();
            // Two frames let the character's components start before a move is ordered.
            Frames.Run(2);
            var tags = new List<string>();
            // Tag and result are joined into one string, so the list shows both and counts the
            // messages.
            ServiceLocator.GetService<IMessageBus>().Subscribe<MovementCompleteMessage>(m => tags.Add(m.Tag + " " + m.Result));
            MovementResult? result = null;

            // The target rotation faces 90 degrees about the y axis, and the move is tagged
            // to_desk.
            mover.MoveTo(new Vector3(1f, 0f, 4f), Quaternion.Euler(0f, 90f, 0f), r => result = r, false, "to_desk");
            Frames.Until(() => result.HasValue);

            Assert.Equal(MovementResult.Complete, result);
            Assert.Equal(new[] { "to_desk Complete" }, tags);
            // The final pose must be within 0.01 units and 1 degree of the requested one.
            Assert.InRange(Vector3.Distance(mover.transform.position, new Vector3(1f, 0f, 4f)), 0f, 0.01f);
            Assert.InRange(Quaternion.Angle(mover.transform.rotation, Quaternion.Euler(0f, 90f, 0f)), 0f, 1f);
        }

        [Fact]
        public void TurnDuringATaggedMoveReportsTheMoveAbortedUnderItsTagOnce()
        {
            _game.Start();
            var mover = _game.AddCharacter("david", Vector3.zero).GetComponent<CharacterMovementController>();
            Frames.Run(2);
            var tags = new List<string>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<MovementCompleteMessage>(m => tags.Add(m.Tag + " " + m.Result));
            MovementResult? moved = null;
            MovementResult? turned = null;
            mover.MoveTo(new Vector3(1f, 0f, 4f), Quaternion.identity, r => moved = r, false, "to_desk");
            // Five frames put the move under way before the turn is ordered.
            Frames.Run(5);

            mover.TurnTo(new Vector3(-4f, 0f, 0f), r => turned = r);
            Frames.Until(() => turned.HasValue);

            // The move's callback gets Abort, and by the time the turn ends the bus has carried
            // exactly one to_desk Abort.
            Assert.Equal(MovementResult.Abort, moved);
            Assert.Equal(new[] { "to_desk Abort" }, tags);
        }
    }
}
