/*
 * Links a puzzle piece's 2D state to its transform: Position is the world x and z, and Rotation is
 * the local Y angle. Fit tests compare the solved-puzzle origin each piece implies: its Position
 * minus its CorrectPosition, rotated by its current Rotation. Two pieces agree when those origins
 * are close and their rotations match, and SnapOn moves a piece until its origin matches another
 * piece's.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.JigsawPuzzle
{
    public class JigsawPuzzlePiece : MonoBehaviour
    {
        /// <summary>
        /// Solved x and z position, set by JigsawPuzzle.CreatePuzzlePieces.
        /// </summary>
        public Vector2 CorrectPosition;
        /// <summary>
        /// Number of allowed orientations; Rotate steps by 360 divided by this.
        /// </summary>
        public int numRotations = 4;
        public JigsawPuzzleChunk Parent;

        #region Public Methods

        /// <summary>
        /// Sibling index of the transform, which JigsawPuzzleChunk.DrawingIndex reduces to a
        /// maximum.
        /// </summary>
        public int DrawingIndex
        {
            get
            {
                return transform.GetSiblingIndex();
            }
        }

        public Vector2 RotatedCorrectPosition
        {
            get
            {

                Quaternion variance = new Quaternion();
                // A Y rotation by an angle acts on the (x, z) pair like a 2D rotation by the
                // negated angle, hence -Rotation. For example, at 90 degrees a CorrectPosition of
                // (1, 0) becomes (0, -1).
                variance.eulerAngles = new Vector3(0, 0, -this.Rotation);
                Quaternion offset = variance;
                return (offset * CorrectPosition);
            }
        }

        public Vector2 Position
        {
            get
            {
                // The world y of the transform is not part of the 2D position; the setter below
                // keeps it unchanged.
                return new Vector2(gameObject.transform.position.x, gameObject.transform.position.z);
            }
            set
            {
                Vector3 position = gameObject.transform.position;
                position.x = value.x;
                position.z = value.y;
                gameObject.transform.position = position;
            }
        }

        public float Rotation
        {
            get
            {
                // Read back from Euler angles, so the value is normalized into the range 0 to 360.
                return gameObject.transform.localRotation.eulerAngles.y;
            }
            set
            {
                var temp = gameObject.transform.localRotation.eulerAngles;
                temp.y = value;
                gameObject.transform.localRotation = Quaternion.Euler(temp);
            }
        }

        public bool ShouldSnap(JigsawPuzzlePiece other, float snapDistance)
        {
            // Rotations more than 0.1 degrees apart never snap, whatever the distance.
            if (Mathf.Abs(Rotation - other.Rotation) > .1f)
                return false;

            // Pieces both lying at their solved positions with rotation 0 each imply origin (0,
            // 0), giving a distance of 0.
            return Vector2.Distance((Position - RotatedCorrectPosition), (other.Position - other.RotatedCorrectPosition)) <= snapDistance;
        }

        public void SnapOn(JigsawPuzzlePiece other)
        {
            // Moves this piece so that its implied origin equals the other piece's, which puts it
            // at its solved place relative to that piece.
            Position = (other.Position - other.RotatedCorrectPosition) + RotatedCorrectPosition;
        }

        public void Rotate(bool clockwise)
        {
            // With numRotations 4 this adds or removes 90 degrees; the angle is normalized again
            // when read.
            if (clockwise)
                Rotation += 360f / numRotations;
            else
                Rotation -= 360f / numRotations;
        }

        #endregion
    }
}
