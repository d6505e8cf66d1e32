// Stand-in for the iTween library: PointOnPath, a Catmull-Rom curve through the points.
using UnityEngine;

public static class iTween
{
    /// <summary>The point at percent (0..1) along a Catmull-Rom path through path's points.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        int n = path.Length;
        var pts = new Vector3[n + 2];
        System.Array.Copy(path, 0, pts, 1, n);
        pts[0] = path[0] + (path[0] - path[1]);
        pts[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
        int sections = n - 1;
        float t = Mathf.Clamp01(percent) * sections;
        int i = System.Math.Min((int)t, sections - 1);
        float u = t - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }
}
