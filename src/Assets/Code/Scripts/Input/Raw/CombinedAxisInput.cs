/*
 * Merges two inputs into one axis whose value is their sum. For example, a negative-half input at
 * -1 and a positive-half input at 0 give -1, while both fully pressed give 0 and count as
 * inactive. Activated and Deactivated compare against the state stored by LateUpdate, so that must
 * run once per frame after reads. ShortName joins both names and there is no sprite.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public class CombinedAxisInput : AbstractInput
    {
        #region Member
        private readonly AbstractInput _axis1;
        private readonly AbstractInput _axis2;
        private bool _wasActive;
        #endregion

        #region Constructor
        public CombinedAxisInput(AbstractInput axis1, AbstractInput axis2)
            : base(axis1.Provider, AbstractInputType.CombinedInput)
        {
            _axis1 = axis1;
            _axis2 = axis2;
        }

        #endregion

        #region Properties
        public AbstractInput Axis1 { get { return _axis1; } }
        public AbstractInput Axis2 { get { return _axis2; } }

        /// <summary>
        /// Activated is true only on the frame Active turns true after the last LateUpdate.
        /// </summary>
        public override bool Activated { get { return !_wasActive && Active; } }
        public override bool Active { get { return Mathf.Abs(Value) > 0; } }
        public override float Value { get { return _axis1.Value + _axis2.Value; } }
        public override bool Deactivated { get { return !Active && _wasActive; } }

        public override string ShortName { get { return _axis1.ShortName + "," + _axis2.ShortName; } }
        public override Sprite Sprite { get { return null; } }
        #endregion

        public void LateUpdate()
        {
            _wasActive = Active;
        }

        public override bool AssignableByUser
        {
            get
            {
                return Axis1.AssignableByUser && Axis2.AssignableByUser;
            }
            // Setting the flag pushes it to each non-null part. The getter reports true only when
            // both parts are assignable.
            set
            {
                if (Axis1 != null)
                    Axis1.AssignableByUser = value;

                if (Axis2 != null)
                    Axis2.AssignableByUser = value;

            }
        }
    }
}
