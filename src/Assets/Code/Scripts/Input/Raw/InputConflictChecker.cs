/*
 * Decides whether two bindings would fire on the same physical control, so clashes can be found.
 * Conflict dispatches on runtime types. Combined inputs are split into their two parts and each
 * part is checked recursively. Otherwise both inputs must have exactly the same runtime type and
 * are compared by the fields that identify the control. Inputs of different types, or of a type
 * with no rule here, never conflict. Inversion is never compared, so the same key bound both plain
 * and inverted counts as a conflict.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw
{
    public static class InputConflictChecker
    {
        #region Methods
        public static bool Conflict(AbstractInput input1, AbstractInput input2)
        {
            // A null side means nothing is bound, which cannot clash.
            if (input1 == null || input2 == null)
                return false;

            // A combined input on either side is split first, keeping the combined one as the
            // first argument. Only when neither side is combined does control fall through to the
            // type checks.
            if (input1 is CombinedAxisInput)
                if (input2 is CombinedAxisInput)
                    return ConflictInternal(input1 as CombinedAxisInput, input2 as CombinedAxisInput);
                else
                    return ConflictInternal(input1 as CombinedAxisInput, input2);
            else
                if (input2 is CombinedAxisInput)
                    return ConflictInternal(input2 as CombinedAxisInput, input1);

            // Exact type equality means a ControllerButtonKeyCodeInput and a plain KeyCodeInput on
            // the same key never conflict.
            if (input1.GetType() == input2.GetType()) // is the same type
            {
                // Subclasses are tested before their bases: ControllerButtonHalfAxisInput before
                // UnityAxisInput and ControllerButtonKeyCodeInput before KeyCodeInput. Otherwise
                // the base rule would catch them and compare axis names or key codes instead of
                // buttons.
                if (input1 is ControllerButtonHalfAxisInput)
                    return ConflictInternal(input1 as ControllerButtonHalfAxisInput, input2 as ControllerButtonHalfAxisInput);
                if (input1 is ControllerButtonKeyCodeInput)
                    return ConflictInternal(input1 as ControllerButtonKeyCodeInput, input2 as ControllerButtonKeyCodeInput);
                if (input1 is KeyCodeInput)
                    return ConflictInternal(input1 as KeyCodeInput, input2 as KeyCodeInput);
                if (input1 is MouseClickInput)
                    return ConflictInternal(input1 as MouseClickInput, input2 as MouseClickInput);
                if (input1 is MouseDragInput)
                    return ConflictInternal(input1 as MouseDragInput, input2 as MouseDragInput);
                if (input1 is RewiredAxisInput)
                    return ConflictInternal(input1 as RewiredAxisInput, input2 as RewiredAxisInput);
                if (input1 is RewiredButtonInput)
                    return ConflictInternal(input1 as RewiredButtonInput, input2 as RewiredButtonInput);
                if (input1 is UnityAxisInput)
                    return ConflictInternal(input1 as UnityAxisInput, input2 as UnityAxisInput);
            }

            return false;
        }

        #region Internal Methods
        private static bool ConflictInternal(CombinedAxisInput input1, CombinedAxisInput input2)
        {
            // Each part of input2 goes back through the single-combined overload, which splits
            // input1 too, so all four pairs of parts are compared.
            return ConflictInternal(input1, input2.Axis1) || ConflictInternal(input1, input2.Axis2);
        }

        private static bool ConflictInternal(CombinedAxisInput input1, AbstractInput input2)
        {
            return Conflict(input1.Axis1, input2) || Conflict(input1.Axis2, input2);
        }

        private static bool ConflictInternal(ControllerButtonHalfAxisInput input1, ControllerButtonHalfAxisInput input2)
        {
            return (input1.Button == input2.Button);
        }

        private static bool ConflictInternal(ControllerButtonKeyCodeInput input1, ControllerButtonKeyCodeInput input2)
        {
            return (input1.Button == input2.Button);
        }

        private static bool ConflictInternal(KeyCodeInput input1, KeyCodeInput input2)
        {
            return (input1.KeyCode == input2.KeyCode);
        }

        private static bool ConflictInternal(MouseClickInput input1, MouseClickInput input2)
        {
            return (input1.MouseButton == input2.MouseButton);
        }

        private static bool ConflictInternal(MouseDragInput input1, MouseDragInput input2)
        {
            // Sides overlap when either one is Both or when they are equal. On the same button and
            // axis, Positive against Negative is no conflict, while Positive against Both is.
            return (input1.MouseButton == input2.MouseButton && input1.Axis == input2.Axis && (input1.AxisSide == AxisSide.Both || input2.AxisSide == AxisSide.Both || input1.AxisSide == input2.AxisSide));
        }

        private static bool ConflictInternal(RewiredAxisInput input1, RewiredAxisInput input2)
        {
            // Same side-overlap rule as for drags, keyed on the Rewired axis.
            return (input1.Axis == input2.Axis && (input1.AxisSide == AxisSide.Both || input2.AxisSide == AxisSide.Both || input1.AxisSide == input2.AxisSide));
        }

        private static bool ConflictInternal(RewiredButtonInput input1, RewiredButtonInput input2)
        {
            return (input1.Button == input2.Button);
        }


        private static bool ConflictInternal(UnityAxisInput input1, UnityAxisInput input2)
        {
            // Same side-overlap rule, keyed on the Unity axis name string.
            return (input1.AxisName == input2.AxisName && (input1.AxisSide == AxisSide.Both || input2.AxisSide == AxisSide.Both || input1.AxisSide == input2.AxisSide));
        }
        #endregion
        #endregion
    }
}
