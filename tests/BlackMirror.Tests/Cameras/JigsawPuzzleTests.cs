/*
 * Checks jigsaw snapping. Pieces get correct and current positions, connections are toggled
 * between them, and a put-down helper combines a dropped piece with whatever PiecesToSnap returns.
 * The test expects snapped pieces to align to their correct offsets, and the puzzle to count as
 * solved only after the stray piece joins as well.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.JigsawPuzzle;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class JigsawPuzzleTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        private static JigsawPuzzlePiece Piece(JigsawPuzzle puzzle, Vector2 correctPosition, Vector2 position)
        {
            var piece = new GameObject("Piece").AddComponent<JigsawPuzzlePiece>();
            piece.transform.SetParent(puzzle.transform, false);
            piece.CorrectPosition = correctPosition;
            piece.Position = position;
            puzzle.Pieces.Add(piece);
            return piece;
        }

        // The puzzle view model puts a dragged piece down: it joins the connected pieces it was dropped close to.
        private static void PutDown(JigsawPuzzle puzzle, JigsawPuzzlePiece piece)
        {
            var snapped = puzzle.PiecesToSnap(piece);
            for (var i = 0; i < snapped.Count; i++)
            {
                // The dropped piece moves onto the first chunk, and each later chunk moves onto
                // the dropped piece. The test shows this when middle lands at (4, 3) beside left
                // and right is pulled to (5, 3).
                if (i == 0)
                {
                    puzzle.Combine(snapped[0], piece);
                }
                else
                {
                    puzzle.Combine(piece, snapped[i]);
                }
            }
        }

        [Fact]
        public void APieceDroppedBetweenItsConnectedNeighboursSnapsThemIntoOneChunkAndSolvesThePuzzle()
        {
            var puzzle = new GameObject("Puzzle").AddComponent<JigsawPuzzle>();
            var left = Piece(puzzle, new Vector2(0f, 0f), new Vector2(3f, 3f));
            var middle = Piece(puzzle, new Vector2(1f, 0f), new Vector2(-4f, 2f));
            var right = Piece(puzzle, new Vector2(2f, 0f), new Vector2(5.02f, 3f));
            var stray = Piece(puzzle, new Vector2(1f, 1f), new Vector2(4.03f, 4f));
            // The indices follow the order the helper added the pieces: 0 left, 1 middle, 2 right,
            // 3 stray.
            puzzle.ToggleConnection(0, 1);
            puzzle.ToggleConnection(1, 2);
            puzzle.ToggleConnection(0, 3);

            // Middle moves to (4.05, 3). That is 0.05 off its slot beside left at (3, 3) and 0.03
            // off right at (5.02, 3), so both neighbours snap.
            middle.Position += new Vector2(8.05f, 1f);
            PutDown(puzzle, middle);
            var solvedWithoutStray = puzzle.IsSolved();
            // Stray moves to (4.01, 4), which is 0.01 off its slot at (1, 1) from left.
            stray.Position += new Vector2(-0.02f, 0f);
            PutDown(puzzle, stray);

            Assert.False(solvedWithoutStray);
            Assert.Equal(new Vector2(4f, 3f), middle.Position);
            Assert.Equal(new Vector2(5f, 3f), right.Position);
            Assert.Same(left.Parent, right.Parent);
            Assert.True(puzzle.IsSolved());
        }
    }
}
