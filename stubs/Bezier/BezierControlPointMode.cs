// Stand-in for the Bezier spline package: BezierControlPointMode, how a joint's two handles are tied.
public enum BezierControlPointMode
{
    Free,
    Aligned,
    Mirrored
}
