// Stand-in for HOTween's PlugVector3Path: a curved (Catmull-Rom) path from the start value through the given points, with its own ease.
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3Path
    {
        const int Samples = 10;

        readonly Vector3[] points;
        internal readonly EaseType easeType;
        Vector3[] path;     // start value, then the given points
        float[] lengths;    // cumulative length at each point

        public PlugVector3Path(Vector3[] p_path, EaseType p_easeType, PathType p_pathType)
        {
            points = p_path;
            easeType = p_easeType;
        }

        internal void Startup(Vector3 p_start)
        {
            path = new Vector3[points.Length + 1];
            path[0] = p_start;
            Array.Copy(points, 0, path, 1, points.Length);
            lengths = new float[path.Length];
            for (int i = 1; i < path.Length; i++)
            {
                float len = 0f;
                Vector3 prev = path[i - 1];
                for (int k = 1; k <= Samples; k++)
                {
                    Vector3 q = Point(i - 1, (float)k / Samples);
                    len += (q - prev).magnitude;
                    prev = q;
                }
                lengths[i] = lengths[i - 1] + len;
            }
        }

        // p runs from 0 (start) to 1 (last point), spread over the segments by their length.
        internal Vector3 Evaluate(float p)
        {
            int last = path.Length - 1;
            if (last == 0) return path[0];
            float total = lengths[last];
            if (total <= 0f) return path[last];
            float d = p * total;
            int seg = 0;
            while (seg < last - 1 && d > lengths[seg + 1]) seg++;
            float segLen = lengths[seg + 1] - lengths[seg];
            float u = segLen > 0f ? (d - lengths[seg]) / segLen : 1f;
            return Point(seg, u);
        }

        // Catmull-Rom between path[i] and path[i + 1], end points repeated.
        Vector3 Point(int i, float u)
        {
            Vector3 p0 = path[Math.Max(i - 1, 0)], p1 = path[i], p2 = path[i + 1], p3 = path[Math.Min(i + 2, path.Length - 1)];
            float u2 = u * u, u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}
