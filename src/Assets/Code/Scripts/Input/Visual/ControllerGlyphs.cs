/*
 * Holds the sprites that show gamepad buttons and stick axes, and answers which sprite to draw for
 * a given input. Button lookups first search the named variant lists and otherwise fall back to
 * the fixed per-button fields. Axis lookups only use the four fixed axis fields. Both lookups
 * throw for an enum value they have no case for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual
{
    public class ControllerGlyphs : ScriptableObject
    {
        public Sprite ButtonA;
        public Sprite ButtonB;
        public Sprite ButtonX;
        public Sprite ButtonY;
        public Sprite LeftBumper;
        public Sprite LeftTrigger;
        public Sprite RightBumper;
        public Sprite RightTrigger;
        public Sprite ButtonBack;
        public Sprite ButtonStart;
        public Sprite LeftStickButton;
        public Sprite RightStickButton;
        public Sprite DPadUp;
        public Sprite DPadRight;
        public Sprite DPadDown;
        public Sprite DPadLeft;

        public Sprite LeftStickX;
        public Sprite LeftStickY;
        public Sprite RightStickX;
        public Sprite RightStickY;

        /// <summary>
        /// Named button overrides searched by GetButtonSprite; several lists may share a Name, and
        /// they are scanned in list order.
        /// </summary>
        public List<ControllerGlyphVariantList> Variants = new List<ControllerGlyphVariantList>();

        /// <summary>
        /// The first entry whose Button matches, in the first list with a matching name, wins, and
        /// its Sprite is returned as it is, so a null sprite there does not fall back. A null or
        /// empty variantName skips the search.
        /// </summary>
        public Sprite GetButtonSprite(ControllerInputButton button, string variantName)
        { 
            if (!string.IsNullOrEmpty(variantName))
            {
                foreach (var variantList in Variants)
                {
                    if (variantList.Name == variantName)
                    {
                        foreach (var variant in variantList.ButtonVariants)
                        {
                            if (button == variant.Button)
                            {
                                return variant.Sprite;
                            }
                        }
                    }
                }
            }

            // Reached when there is no variant name, no list with that name, or no matching entry
            // in it.
            switch (button)
            {
                case ControllerInputButton.ButtonA:
                    return ButtonA;
                case ControllerInputButton.ButtonB:
                    return ButtonB;
                case ControllerInputButton.ButtonX:
                    return ButtonX;
                case ControllerInputButton.ButtonY:
                    return ButtonY;
                case ControllerInputButton.LeftBumper:
                    return LeftBumper;
                case ControllerInputButton.LeftTrigger:
                    return LeftTrigger;
                case ControllerInputButton.RightBumper:
                    return RightBumper;
                case ControllerInputButton.RightTrigger:
                    return RightTrigger;
                case ControllerInputButton.ButtonBack:
                    return ButtonBack;
                case ControllerInputButton.ButtonStart:
                    return ButtonStart;
                case ControllerInputButton.LeftStickButton:
                    return LeftStickButton;
                case ControllerInputButton.RightStickButton:
                    return RightStickButton;
                case ControllerInputButton.DPadUp:
                    return DPadUp;
                case ControllerInputButton.DPadRight:
                    return DPadRight;
                case ControllerInputButton.DPadDown:
                    return DPadDown;
                case ControllerInputButton.DPadLeft:
                    return DPadLeft;
                default:
                    // Any ControllerInputButton value without a case above ends here rather than
                    // returning null.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Has no variant lookup, so every caller gets the same four sprites whatever variant is
        /// active.
        /// </summary>
        public Sprite GetAxisSprite(ControllerInputAxis axis)
        {
            switch (axis)
            {
                case ControllerInputAxis.LeftStickX:
                    return LeftStickX;
                case ControllerInputAxis.LeftStickY:
                    return LeftStickY;
                case ControllerInputAxis.RightStickX:
                    return RightStickX;
                case ControllerInputAxis.RightStickY:
                    return RightStickY;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
