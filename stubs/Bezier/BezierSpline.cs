// Stand-in for the Bezier spline package: BezierSpline, a chain of cubic Bezier curves in the object's local space.
using System;
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
    // A new spline holds the one curve the editor's Reset gives it.
    [SerializeField]
    private Vector3[] _points = NewPoints();

    [SerializeField]
    private BezierControlPointMode[] _modes = NewModes();

    public Vector3 GetControlPoint(int index)
    {
        return _points[index];
    }

    // Moving a joint moves its handles with it.
    public void SetControlPoint(int index, Vector3 point)
    {
        if (index % 3 == 0)
        {
            var delta = point - _points[index];
            if (index > 0)
            {
                _points[index - 1] += delta;
            }
            if (index + 1 < _points.Length)
            {
                _points[index + 1] += delta;
            }
        }
        _points[index] = point;
        EnforceMode(index);
    }

    public void SetControlPointMode(int index, BezierControlPointMode mode)
    {
        _modes[(index + 1) / 3] = mode;
        EnforceMode(index);
    }

    public void AddCurve()
    {
        var point = _points[_points.Length - 1];
        Array.Resize(ref _points, _points.Length + 3);
        point.x += 1f;
        _points[_points.Length - 3] = point;
        point.x += 1f;
        _points[_points.Length - 2] = point;
        point.x += 1f;
        _points[_points.Length - 1] = point;

        Array.Resize(ref _modes, _modes.Length + 1);
        _modes[_modes.Length - 1] = _modes[_modes.Length - 2];
        EnforceMode(_points.Length - 4);
    }

    public void Reset()
    {
        _points = NewPoints();
        _modes = NewModes();
    }

    // Ties the handle opposite to the one just moved to the joint's mode; the spline's two ends are free.
    private void EnforceMode(int index)
    {
        var modeIndex = (index + 1) / 3;
        var mode = _modes[modeIndex];
        if (mode == BezierControlPointMode.Free || modeIndex == 0 || modeIndex == _modes.Length - 1)
        {
            return;
        }

        var middleIndex = modeIndex * 3;
        int fixedIndex;
        int enforcedIndex;
        if (index <= middleIndex)
        {
            fixedIndex = middleIndex - 1;
            enforcedIndex = middleIndex + 1;
        }
        else
        {
            fixedIndex = middleIndex + 1;
            enforcedIndex = middleIndex - 1;
        }

        var middle = _points[middleIndex];
        var enforcedTangent = middle - _points[fixedIndex];
        if (mode == BezierControlPointMode.Aligned)
        {
            enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, _points[enforcedIndex]);
        }
        _points[enforcedIndex] = middle + enforcedTangent;
    }

    private static Vector3[] NewPoints()
    {
        return new[]
        {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };
    }

    private static BezierControlPointMode[] NewModes()
    {
        return new[] { BezierControlPointMode.Free, BezierControlPointMode.Free };
    }
}
