using UnityEngine;

/// <summary>
/// Paths for strokes and moving items: cubic Bezier curves through control points, directions
/// and angles.
/// </summary>
public static class LineMoveTool
{
    /// <summary>
    /// Samples curveCount cubic Bezier curves that share their end points (control points 0-3,
    /// 3-6, …), pointNum points per curve from its start to its end, each moved by offset.
    /// </summary>
    public static Vector3[] GetPathList(Vector3[] posArray, Vector3 offset, int curveCount, int pointNum)
    {
        Vector3[] path = new Vector3[curveCount * pointNum];
        for (int c = 0; c < curveCount; c++)
        {
            Vector3 p0 = posArray[c * 3];
            Vector3 p1 = posArray[c * 3 + 1];
            Vector3 p2 = posArray[c * 3 + 2];
            Vector3 p3 = posArray[c * 3 + 3];
            for (int i = 0; i < pointNum; i++)
            {
                float t = pointNum > 1 ? i / (float)(pointNum - 1) : 0f;
                float u = 1 - t;
                path[c * pointNum + i] = u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3 + offset;
            }
        }
        return path;
    }

    /// <summary>
    /// The same path with the control points scaled by the transform's local scale.
    /// </summary>
    public static Vector3[] GetPathList(Vector3[] posArray, Transform transform, int curveCount, int pointNum)
    {
        Vector3[] scaled = new Vector3[posArray.Length];
        for (int i = 0; i < posArray.Length; i++)
        {
            scaled[i] = Vector3.Scale(posArray[i], transform.localScale);
        }
        return GetPathList(scaled, Vector3.zero, curveCount, pointNum);
    }

    /// <summary>
    /// Z rotation in degrees (-90 to 90) of the line from 'from' to 'to'; a line heading left
    /// gets the same angle as one heading right, so callers mirror for it.
    /// </summary>
    public static float GetVector(Vector3 to, Vector3 from)
    {
        Vector3 dir = to - from;
        return Mathf.Atan(dir.y / dir.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// True when the direction from 'to' back to 'from' is within maxAngle degrees of dir.
    /// </summary>
    public static bool VectorAngle(Vector2 dir, Vector2 from, Vector2 to, float maxAngle)
    {
        return Vector2.Angle(dir, from - to) <= maxAngle;
    }
}
