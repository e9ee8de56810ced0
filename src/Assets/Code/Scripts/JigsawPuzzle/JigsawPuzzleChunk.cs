/*
 * Groups pieces that have been joined so they move and turn as a unit. AddPiece keeps each piece
 * in one chunk only, by taking it out of its previous chunk and setting its Parent. RotateAround
 * turns every piece, then lines all of them up again with a reference piece.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.JigsawPuzzle
{
    public class JigsawPuzzleChunk
    {
        public HashSet<JigsawPuzzlePiece> AttachedPieces = new HashSet<JigsawPuzzlePiece>();
        /// <summary>
        /// Highest sibling index among the chunk's pieces, or 0 for an empty chunk.
        /// </summary>
        public int DrawingIndex
        {
            get
            {
                var num = 0;
                foreach (var unityPieceScript in AttachedPieces)
                {
                    num = Mathf.Max(num, unityPieceScript.DrawingIndex);
                }

                return num;
            }
        }

        public void AddPiece(JigsawPuzzlePiece piece)
        {
            // A piece belongs to at most one chunk, so it first leaves the chunk it was in; that
            // chunk is left in place even if it becomes empty.
            if (piece.Parent != null)
                piece.Parent.AttachedPieces.Remove(piece);
            AttachedPieces.Add(piece);
            piece.Parent = this;
        }

        /// <summary>
        /// The same offset is added to each piece, so their relative layout stays the same.
        /// </summary>
        public void Move(Vector2 v)
        {
            foreach (var piece in AttachedPieces)
            {
                piece.Position += v;
            }
        }

        public void RotateAround(JigsawPuzzlePiece rotationCenter, bool clockwise)
        {
            foreach (var p in AttachedPieces)
            {
                p.Rotate(clockwise);
            }

            // Need to run through all pieces first because some of the positions are different when rotated and snapping tries to snap based on position
            foreach (var p in AttachedPieces)
            {
                // SnapOn leaves rotationCenter where it is, since its own offsets cancel, so the
                // chunk turns in place around that piece.
                p.SnapOn(rotationCenter);
            }
        }
    }
}
