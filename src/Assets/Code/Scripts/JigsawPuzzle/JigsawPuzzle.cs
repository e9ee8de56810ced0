/*
 * Runs a jigsaw puzzle built from child objects whose pieces lie on the world XZ plane.
 * CreatePuzzlePieces records each child's solved position, and Reshuffle or the Randomize methods
 * scatter and turn the pieces. Connections lists, by index into Pieces, which pairs may join.
 * PiecesToSnap finds aligned, connected neighbours, and the Combine overloads merge pieces and
 * chunks into one JigsawPuzzleChunk, moving each added piece into place. Chunks holds the live
 * groups, and IsSolved is true once a single chunk holds every piece.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.JigsawPuzzle
{
    [System.Serializable]
    public struct PieceConnection
    {
        public PieceConnection(int piece1Index, int piece2Index)
        {
            Piece1Index = piece1Index;
            Piece2Index = piece2Index;
        }

        public int Piece1Index;
        public int Piece2Index;
    }

    public class JigsawPuzzle : MonoBehaviour
    {
        public Rect MaxCameraMovement = new Rect(0, 0, 0, 0);
        public float ScrollSpeed = 1;
        /// <summary>
        /// Largest gap, in world units, between the solved-origin points that two pieces imply, for
        /// which JigsawPuzzlePiece.ShouldSnap still says they fit.
        /// </summary>
        public float SnapDistance = 0.1f;
        /// <summary>
        /// Half the side of the square that scattered pieces land in; with 1, each coordinate falls
        /// between -1 and 1.
        /// </summary>
        public float RandomizeDistance = 1;
        public bool ShowRotation;
        public bool ShowDistance;

        public List<JigsawPuzzlePiece> Pieces = new List<JigsawPuzzlePiece>();
        public HashSet<JigsawPuzzleChunk> Chunks = new HashSet<JigsawPuzzleChunk>();
        /// <summary>
        /// Pairs are unordered: (2,5) and (5,2) count as the same connection in both
        /// FindConnectionListIndex overloads.
        /// </summary>
        public List<PieceConnection> Connections = new List<PieceConnection>();

        public bool ShowPivots = true;
        public bool ShowConnections = true;

        /// <summary>
        /// Index into Pieces of the piece picked in the editor; -1 means none is picked.
        /// </summary>
        [HideInInspector]
        public int SelectedPiece = -1;

        #region Public Methods

        public void RandomizePiecePositions()
        {
            foreach (var piece in Pieces)
            {
                // Each axis is drawn on its own, so the result is uniform in a square, not a
                // circle.
                piece.Position = RandomizeDistance * new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            }
        }

        public void RandomizePieceRotations()
        {
            foreach (var piece in Pieces)
            {
                // The integer Random.Range excludes its upper bound, so with numRotations 4 this
                // picks 0, 90, 180 or 270 degrees.
                piece.Rotation = UnityEngine.Random.Range(0, piece.numRotations) * 360f / piece.numRotations;
            }
        }

        public void ResetPieces(bool solve = false)
        {
            foreach (var piece in Pieces)
            {
                piece.Position = piece.CorrectPosition;
                piece.Rotation = 0;

                // With solve true, every other piece is merged into Pieces[0]'s chunk one at a
                // time, and each one snaps to a piece already in that chunk.
                if (solve && piece != Pieces[0])
                    Combine(Pieces[0], piece);
            }
        }

        public void Reshuffle()
        {
            // Dropping chunks and parent links first lets pieces that were joined before move
            // independently again.
            Chunks.Clear();
            foreach (var piece in Pieces)
                piece.Parent = null;

            RandomizePieceRotations();
            RandomizePiecePositions();
        }

        public void ToggleConnection(int index1, int index2)
        {
            if (index1 == index2) return;
            // ShiftClickPiece with no piece selected passes -1, so it stops here with a logged
            // error.
            if (index1 < 0 || index2 < 0 || index1 >= Pieces.Count || index2 >= Pieces.Count)
            {
                Debug.LogError("Index out of bounds");
                return;
            }

            // Toggling means a second call with the same pair, in either order, removes the
            // connection again.
            var connectionListIndex = FindConnectionListIndex(index1, index2);
            if (connectionListIndex == -1)
                Connections.Add(new PieceConnection(index1, index2));
            else
                Connections.RemoveAt(connectionListIndex);
        }

        public List<JigsawPuzzlePiece> GetUnconnectedPieces(JigsawPuzzlePiece piece)
        {
            // Keeps every piece other than the given one that is not in the same chunk: unchunked
            // pieces always qualify, and chunked ones qualify when their chunk differs from the
            // given piece's.
            return new List<JigsawPuzzlePiece>(from p in Pieces
                                               where (p != piece && p.Parent == null) || (p.Parent != piece.Parent)
                                               select p);
        }

        public JigsawPuzzlePiece GetRandomPiece()
        {
            return Pieces[UnityEngine.Random.Range(0, Pieces.Count)];
        }

        /// <summary>
        /// Resolves both pieces to their chunks and merges through the chunk overloads; when
        /// neither piece has a chunk, a new one is made around piece1 and registered in Chunks.
        /// </summary>
        public void Combine(JigsawPuzzlePiece piece1, JigsawPuzzlePiece piece2)
        {
            if (piece1.Parent != null && piece2.Parent != null)
                Combine(piece1.Parent, piece2.Parent);
            else if (piece1.Parent != null)
                Combine(piece1.Parent, piece2);
            else if (piece2.Parent != null)
                Combine(piece2.Parent, piece1);
            else
            {
                var chunk = new JigsawPuzzleChunk();
                chunk.AddPiece(piece1);
                Chunks.Add(chunk);
                Combine(chunk, piece2);
            }
        }

        public void Combine(JigsawPuzzleChunk chunk, JigsawPuzzlePiece piece)
        {
            // The chunk must hold at least one piece, or First throws. The reference piece is
            // taken before AddPiece so the piece being added is never snapped onto itself.
            var pieceWeSnapOn = chunk.AttachedPieces.First();
            chunk.AddPiece(piece);
            piece.SnapOn(pieceWeSnapOn);
        }

        /// <summary>
        /// Moves every piece of chunk2 into chunk1, snapping each one, then drops chunk2 from
        /// Chunks; merging a chunk into itself does nothing.
        /// </summary>
        public void Combine(JigsawPuzzleChunk chunk1, JigsawPuzzleChunk chunk2)
        {
            if (chunk1 == chunk2) return;

            // Copying to an array is needed because AddPiece removes each piece from chunk2's set
            // while the loop runs.
            foreach (var piece in chunk2.AttachedPieces.ToArray())
                Combine(chunk1, piece);

            chunk2.AttachedPieces.Clear();
            Chunks.Remove(chunk2);
        }

        /// <summary>
        /// Returns -1 if the connection is not part of the list
        /// </summary>
        private int FindConnectionListIndex(JigsawPuzzlePiece piece1, JigsawPuzzlePiece piece2)
        {
            var connectionListIndex = -1;

            for (var i = 0; i < Connections.Count; i++)
            {
                // Resolves the stored indices to pieces, so this overload matches by object in
                // either order.
                if ((Pieces[Connections[i].Piece1Index] == piece1 && Pieces[Connections[i].Piece2Index] == piece2)
                    || (Pieces[Connections[i].Piece2Index] == piece1 && Pieces[Connections[i].Piece1Index] == piece2))
                {
                    connectionListIndex = i;
                    break;
                }
            }

            return connectionListIndex;
        }

        /// <summary>
        /// Returns -1 if the connection is not part of the list
        /// </summary>
        private int FindConnectionListIndex(int piece1Index, int piece2Index)
        {
            var connectionListIndex = -1;

            for (var i = 0; i < Connections.Count; i++)
            {
                // Same unordered match as above, but on raw indices without looking up the pieces.
                if ((Connections[i].Piece1Index == piece1Index && Connections[i].Piece2Index == piece2Index)
                    || (Connections[i].Piece2Index == piece1Index && Connections[i].Piece1Index == piece2Index))
                {
                    connectionListIndex = i;
                    break;
                }
            }

            return connectionListIndex;
        }

        /// <summary>
        /// A neighbour qualifies only if it is outside the piece's chunk, lines up with it under
        /// SnapDistance, and has a declared connection to it.
        /// </summary>
        public List<JigsawPuzzlePiece> PiecesToSnap(JigsawPuzzlePiece piece)
        {
            var close = new List<JigsawPuzzlePiece>();
            var unconnected = GetUnconnectedPieces(piece);

            foreach (var neighbor in unconnected)
            {
                var shouldSnap = piece.ShouldSnap(neighbor, SnapDistance);
                if (shouldSnap && FindConnectionListIndex(piece, neighbor) != -1)
                    close.Add(neighbor);
            }

            return close;
        }

        public bool IsSolved()
        {
            // More than one chunk, or none, means not solved.
            if (Chunks.Count != 1) return false;

            foreach (var piece in Pieces)
            {
                // Guards against a single chunk that lacks some pieces, for example pieces that
                // were never combined.
                if (!Chunks.First().AttachedPieces.Contains(piece)) return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds Pieces from the direct children in child order and clears chunks, but
        /// Connections is left as it is and keeps referring to positions in the new list.
        /// </summary>
        public void CreatePuzzlePieces()
        {
            Chunks.Clear();
            Pieces.Clear();

            // Create puzzle pieces from children
            for (var i = 0; i < transform.childCount; ++i)
            {
                var pieceObj = transform.GetChild(i).gameObject;

                var pieceScript = pieceObj.GetComponent(typeof(JigsawPuzzlePiece)) as JigsawPuzzlePiece;
                if (pieceScript == null)
                    pieceScript = pieceObj.AddComponent(typeof(JigsawPuzzlePiece)) as JigsawPuzzlePiece;

                // The solved position is taken from the child's current world x and z, so children
                // must be laid out solved when this runs.
                pieceScript.CorrectPosition = new Vector2(pieceObj.transform.position.x, pieceObj.transform.position.z);

                pieceObj.AddComponent(typeof(MeshCollider));

                Pieces.Add(pieceScript);
            }
        }

        #endregion

        #region Private Methods

        private void OnDrawGizmosSelected()
        {
            if (ShowConnections)
            {
                foreach (var connection in Connections)
                {
                    // Draws a line between the two pieces of every stored connection while the
                    // object is selected in the editor.
                    Gizmos.DrawLine(Pieces[connection.Piece1Index].transform.position, Pieces[connection.Piece2Index].transform.position);
                }
            }
        }

        public void ShiftClickPiece(int index)
        {
            // Adds or removes the connection between the selected piece and the clicked one.
            ToggleConnection(SelectedPiece, index);
        }

        #endregion
    }
}
