/*
 * Holds serialized curves that describe a reference position and rotation over time, read in one
 * of two layouts chosen by newFormat. In the new layout positions are returned as stored and
 * rotation comes from four quaternion curves; in the old layout the X position is negated and
 * rotation is built from Euler angle curves. The normalized getters map a 0 to 1 value onto the
 * curve time span, which is taken from the last key of pos_x.
 */
using System;
using UnityEngine;

namespace GalsaNia.Animations
{
    [Serializable]
    public class AnimationReference
    {
        public bool newFormat = false;
        
        public AnimationCurve pos_x = new AnimationCurve();
        public AnimationCurve pos_y = new AnimationCurve();
        public AnimationCurve pos_z = new AnimationCurve();
        public AnimationCurve rot_x = new AnimationCurve();
        public AnimationCurve rot_y = new AnimationCurve();
        public AnimationCurve rot_z = new AnimationCurve();
        public AnimationCurve qRot_x = new AnimationCurve();
        public AnimationCurve qRot_y = new AnimationCurve();
        public AnimationCurve qRot_z = new AnimationCurve();
        public AnimationCurve qRot_w = new AnimationCurve();

        /// <summary>
        /// -1 marks the length as not yet computed; once read, the value stays fixed even if the
        /// curves change later.
        /// </summary>
        private float _cachedLength = -1f;

        public bool Exists
        {
            get
            {
                // Only pos_x decides existence; the other curves are not checked.
                return pos_x.length > 0;
            }
        }

        public Vector3 GetReferencePosition(float t)
        {
            if(newFormat)
            {
                return new Vector3(
                    pos_x.Evaluate(t),
                    pos_y.Evaluate(t),
                    pos_z.Evaluate(t));
            }
            else
            {
                return new Vector3(
                    -pos_x.Evaluate(t),
                    pos_y.Evaluate(t),
                    pos_z.Evaluate(t));
            }
        }

        public Quaternion GetReferenceRotation(float t)
        {

            if(newFormat)
            {
                return new Quaternion(
                    qRot_x.Evaluate(t),
                    qRot_y.Evaluate(t),
                    qRot_z.Evaluate(t),
                    qRot_w.Evaluate(t));
            }
            else
            {

                // Quaternion products apply right to left, so a vector is rotated about X first,
                // then by the negated Y angle, then by the negated Z angle.
                return Quaternion.Euler(0, 0, -rot_z.Evaluate(t)) *
                    Quaternion.Euler(0, -rot_y.Evaluate(t), 0) *
                    Quaternion.Euler(rot_x.Evaluate(t), 0, 0);
            }
        }

        public Vector3 GetNormalizedReferencePosition(float t)
        {
            // With a Length of 2 and t of 0.5, the curves are sampled at time 1.
            return GetReferencePosition(Length * t);
        }

        public Quaternion GetNormalizedReferenceRotation(float t)
        {
            return GetReferenceRotation(Length * t);
        }

        public float Length
        {
            get
            {
                if(_cachedLength == -1f)
                {
                    // An empty pos_x yields 0, so the normalized getters then always sample time
                    // 0.
                    _cachedLength = pos_x.length > 0 ? pos_x.keys[pos_x.length - 1].time : 0f;
                }

                return _cachedLength;
            }
        }
    }
}
