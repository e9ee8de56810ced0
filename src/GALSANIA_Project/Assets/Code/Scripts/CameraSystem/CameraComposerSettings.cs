/*
 * Holds a framing window in normalised screen coordinates, where 0 is the left or bottom edge and
 * 1 the right or top edge, with a hard and a soft boundary for each side plus two rotation axes.
 * The static helpers map between sides and corners, give each side's sign and screen-edge value,
 * and test points against the window edges or the screen halves. Lerp blends two settings field by
 * field into a new instance, and the Load and Apply helpers copy every field between a settings
 * object and a CameraComposerModule's Settings.
 */
using System;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    /// <summary>
    /// Defines the window which is framed by the camera.
    /// This data type is used to take CameraComposerModule settings when a CameraComposerModule transitions to the next framing.
    /// </summary>
    [Serializable]
    public class CameraComposerSettings
    {
        /// <summary>
        /// Left and bottom default to 0 and top and right to 1, the screen edges themselves, so a
        /// new instance has no boundary set according to BoundarySet.
        /// </summary>
        public float HardEdgeLeft;
        public float HardEdgeBottom;
        public float SoftEdgeLeft;
        public float SoftEdgeBottom;

        public float HardEdgeTop = 1f;
        public float HardEdgeRight = 1f;
        public float SoftEdgeTop = 1f;
        public float SoftEdgeRight = 1f;
        public Vector3 HorizontalRotationAxis = new Vector3(0, 1, 0);
        public Vector3 VerticalRotationAxis = new Vector3(-1, 0, 0);

        /// <summary>
        /// Listed clockwise from the top right; Side below runs clockwise from the top.
        /// </summary>
        public enum Corner
        {
            TOPRIGHT,
            BOTTOMRIGHT,
            BOTTOMLEFT,
            TOPLEFT
        }

        public enum Side
        {
            TOP,
            RIGHT,
            BOTTOM,
            LEFT
        }

        public CameraComposerSettings()
        {
        }

        /// <summary>
        /// A null source leaves all defaults, which is what Lerp returns when both inputs are null.
        /// </summary>
        public CameraComposerSettings(CameraComposerSettings settings)
        {
            if (settings == null)
            {
                return;
            }
            HardEdgeLeft = settings.HardEdgeLeft;
            HardEdgeTop = settings.HardEdgeTop;
            HardEdgeRight = settings.HardEdgeRight;
            HardEdgeBottom = settings.HardEdgeBottom;
            SoftEdgeLeft = settings.SoftEdgeLeft;
            SoftEdgeTop = settings.SoftEdgeTop;
            SoftEdgeRight = settings.SoftEdgeRight;
            SoftEdgeBottom = settings.SoftEdgeBottom;
            HorizontalRotationAxis = settings.HorizontalRotationAxis;
            VerticalRotationAxis = settings.VerticalRotationAxis;
        }

        /// <summary>
        /// Edges use an unclamped blend: HardEdgeLeft 0 and 0.2 give 0.1 at t = 0.5 but 0.4 at t =
        /// 2. Vector3.Lerp clamps t to [0, 1], so the axes stop at settings2's values.
        /// </summary>
        private CameraComposerSettings(CameraComposerSettings settings1, CameraComposerSettings settings2, float t)
        {
            HardEdgeLeft = (1 - t) * settings1.HardEdgeLeft + t * settings2.HardEdgeLeft;
            HardEdgeTop = (1 - t) * settings1.HardEdgeTop + t * settings2.HardEdgeTop;
            HardEdgeRight = (1 - t) * settings1.HardEdgeRight + t * settings2.HardEdgeRight;
            HardEdgeBottom = (1 - t) * settings1.HardEdgeBottom + t * settings2.HardEdgeBottom;
            SoftEdgeLeft = (1 - t) * settings1.SoftEdgeLeft + t * settings2.SoftEdgeLeft;
            SoftEdgeTop = (1 - t) * settings1.SoftEdgeTop + t * settings2.SoftEdgeTop;
            SoftEdgeRight = (1 - t) * settings1.SoftEdgeRight + t * settings2.SoftEdgeRight;
            SoftEdgeBottom = (1 - t) * settings1.SoftEdgeBottom + t * settings2.SoftEdgeBottom;
            HorizontalRotationAxis = Vector3.Lerp(settings1.HorizontalRotationAxis, settings2.HorizontalRotationAxis, t);
            VerticalRotationAxis = Vector3.Lerp(settings1.VerticalRotationAxis, settings2.VerticalRotationAxis, t);
        }


        /// <summary>
        /// +1 for the sides whose screen edge is at 1 and -1 for those at 0, which is the direction
        /// the coordinate moves going toward that side.
        /// </summary>
        public static float Sign(Side side)
        {
            switch (side)
            {
                case Side.TOP:
                case Side.RIGHT:
                    return 1f;
                case Side.BOTTOM:
                case Side.LEFT:
                    return -1f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// The coordinate of the screen edge on that side, which is also the edge value that counts
        /// as no boundary.
        /// </summary>
        public static float ScreenEdgeValue(Side side)
        {
            switch (side)
            {
                case Side.TOP:
                case Side.RIGHT:
                    return 1f;
                case Side.BOTTOM:
                case Side.LEFT:
                    return 0f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Returns the two corners of a side in clockwise order, for example RIGHT gives top right
        /// and then bottom right.
        /// </summary>
        public static Corner[] Corners(Side side)
        {
            switch (side)
            {
                case Side.TOP:
                    return new[] {Corner.TOPLEFT, Corner.TOPRIGHT};
                case Side.RIGHT:
                    return new[] {Corner.TOPRIGHT, Corner.BOTTOMRIGHT};
                case Side.BOTTOM:
                    return new[] {Corner.BOTTOMRIGHT, Corner.BOTTOMLEFT};
                case Side.LEFT:
                    return new[] {Corner.BOTTOMLEFT, Corner.TOPLEFT};
                default:
                    return new Corner[0];
            }
        }

        /// <summary>
        /// The left or right side always comes first and the top or bottom side second, so index 0
        /// supplies x and index 1 supplies y in the corner-point helpers.
        /// </summary>
        public static Side[] Sides(Corner corner)
        {
            switch (corner)
            {
                case Corner.TOPRIGHT:
                    return new[] {Side.RIGHT, Side.TOP};
                case Corner.BOTTOMRIGHT:
                    return new[] {Side.RIGHT, Side.BOTTOM};
                case Corner.BOTTOMLEFT:
                    return new[] {Side.LEFT, Side.BOTTOM};
                case Corner.TOPLEFT:
                    return new[] {Side.LEFT, Side.TOP};
                default:
                    return new Side[0];
            }
        }

        /// <summary>
        /// The fallback TOP can only be reached through a cast value that is not a named side.
        /// </summary>
        public static Side Opposite(Side side)
        {
            switch (side)
            {
                case Side.TOP:
                    return Side.BOTTOM;
                case Side.RIGHT:
                    return Side.LEFT;
                case Side.BOTTOM:
                    return Side.TOP;
                case Side.LEFT:
                    return Side.RIGHT;
                default:
                    return Side.TOP;
            }
        }

        public float GetEdgeValue(Side side, bool hardEdge)
        {
            return hardEdge ? GetHardEdgeValue(side) : GetSoftEdgeValue(side);
        }

        public float GetHardEdgeValue(Side side)
        {
            switch (side)
            {
                case Side.TOP:
                    return HardEdgeTop;
                case Side.RIGHT:
                    return HardEdgeRight;
                case Side.BOTTOM:
                    return HardEdgeBottom;
                case Side.LEFT:
                    return HardEdgeLeft;
                default:
                    return 0f;
            }
        }

        public float GetSoftEdgeValue(Side side)
        {
            switch (side)
            {
                case Side.TOP:
                    return SoftEdgeTop;
                case Side.RIGHT:
                    return SoftEdgeRight;
                case Side.BOTTOM:
                    return SoftEdgeBottom;
                case Side.LEFT:
                    return SoftEdgeLeft;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Uses exact float comparison: HardEdgeRight 0.9 counts as set, 1.0 does not, and 0.9999
        /// does.
        /// </summary>
        public bool BoundarySet(Side side, bool hardEdge)
        {
            return GetEdgeValue(side, hardEdge) != ScreenEdgeValue(side);
        }

        /// <summary>
        /// True if the soft or hard edge on the left or right differs from its screen edge.
        /// </summary>
        public bool AnyHorizontalBoundarySet()
        {
            return BoundarySet(Side.RIGHT, false) || BoundarySet(Side.LEFT, false) ||
                   BoundarySet(Side.RIGHT, true) || BoundarySet(Side.LEFT, true);
        }

        /// <summary>
        /// The same check for the top and bottom edges.
        /// </summary>
        public bool AnyVerticalBoundarySet()
        {
            return BoundarySet(Side.TOP, false) || BoundarySet(Side.BOTTOM, false) ||
                   BoundarySet(Side.TOP, true) || BoundarySet(Side.BOTTOM, true);
        }

        /// <summary>
        /// Strict comparison, so a point exactly on the edge is inside: with a top edge at 0.8, y =
        /// 0.85 is outside and y = 0.8 is not.
        /// </summary>
        public bool Outside(Vector3 screenPoint, Side side, bool hardEdge)
        {
            switch (side)
            {
                case Side.TOP:
                    return screenPoint.y > (GetEdgeValue(side, hardEdge));
                case Side.RIGHT:
                    return screenPoint.x > (GetEdgeValue(side, hardEdge));
                case Side.BOTTOM:
                    return screenPoint.y < (GetEdgeValue(side, hardEdge));
                case Side.LEFT:
                    return screenPoint.x < (GetEdgeValue(side, hardEdge));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares against the screen centre 0.5, strictly, so a point at exactly 0.5 lies on
        /// neither half of that axis.
        /// </summary>
        public static bool OnScreenSide(Vector3 screenPoint, Side side)
        {
            switch (side)
            {
                case Side.TOP:
                    return screenPoint.y > 0.5f;
                case Side.RIGHT:
                    return screenPoint.x > 0.5f;
                case Side.BOTTOM:
                    return screenPoint.y < 0.5f;
                case Side.LEFT:
                    return screenPoint.x < 0.5f;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The result is shaped like a viewport point, with x from the corner's horizontal side, y
        /// from its vertical side and z the given distance; TOPRIGHT with default values gives (1,
        /// 1, distanceToCam).
        /// </summary>
        public Vector3 GetCornerPoint(Corner corner, float distanceToCam, bool hardEdge)
        {
            return hardEdge
                ? GetHardCornerPoint(corner, distanceToCam)
                : GetSoftCornerPoint(corner, distanceToCam);
        }

        public Vector3 GetHardCornerPoint(Corner corner, float distanceToCam)
        {
            var sides = Sides(corner);
            return new Vector3(GetHardEdgeValue(sides[0]), GetHardEdgeValue(sides[1]), distanceToCam);
        }

        public Vector3 GetSoftCornerPoint(Corner corner, float distanceToCam)
        {
            var sides = Sides(corner);
            return new Vector3(GetSoftEdgeValue(sides[0]), GetSoftEdgeValue(sides[1]), distanceToCam);
        }

        /// <summary>
        /// Always returns a new instance; if one input is null the other is copied as it is and t
        /// is ignored.
        /// </summary>
        public static CameraComposerSettings Lerp(CameraComposerSettings settings1, CameraComposerSettings settings2,
            float t)
        {
            if (settings1 == null)
            {
                return new CameraComposerSettings(settings2);
            }
            if (settings2 == null)
            {
                return new CameraComposerSettings(settings1);
            }
            return new CameraComposerSettings(settings1, settings2, t);
        }

        /// <summary>
        /// Creates the target if it is null, which reaches the caller through the ref parameter,
        /// and then overwrites every field with the module's current values.
        /// </summary>
        public static void LoadFromCameraComposerModule(CameraComposerModule module, ref CameraComposerSettings settings)
        {
            settings = settings ?? new CameraComposerSettings();
            settings.HardEdgeLeft = module.Settings.HardEdgeLeft;
            settings.HardEdgeTop = module.Settings.HardEdgeTop;
            settings.HardEdgeRight = module.Settings.HardEdgeRight;
            settings.HardEdgeBottom = module.Settings.HardEdgeBottom;
            settings.SoftEdgeLeft = module.Settings.SoftEdgeLeft;
            settings.SoftEdgeTop = module.Settings.SoftEdgeTop;
            settings.SoftEdgeRight = module.Settings.SoftEdgeRight;
            settings.SoftEdgeBottom = module.Settings.SoftEdgeBottom;
            settings.HorizontalRotationAxis = module.Settings.HorizontalRotationAxis;
            settings.VerticalRotationAxis = module.Settings.VerticalRotationAxis;
        }

        /// <summary>
        /// Writes values into the module's existing Settings object; later changes to the source
        /// settings do not reach the module.
        /// </summary>
        public static void ApplyToCameraComposerModule(CameraComposerModule module, CameraComposerSettings settings)
        {
            module.Settings.HardEdgeLeft = settings.HardEdgeLeft;
            module.Settings.HardEdgeTop = settings.HardEdgeTop;
            module.Settings.HardEdgeRight = settings.HardEdgeRight;
            module.Settings.HardEdgeBottom = settings.HardEdgeBottom;
            module.Settings.SoftEdgeLeft = settings.SoftEdgeLeft;
            module.Settings.SoftEdgeTop = settings.SoftEdgeTop;
            module.Settings.SoftEdgeRight = settings.SoftEdgeRight;
            module.Settings.SoftEdgeBottom = settings.SoftEdgeBottom;
            module.Settings.HorizontalRotationAxis = settings.HorizontalRotationAxis;
            module.Settings.VerticalRotationAxis = settings.VerticalRotationAxis;
        }
    }
}
