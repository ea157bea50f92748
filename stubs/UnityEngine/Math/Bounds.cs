// Stand-in for UnityEngine.Bounds (axis-aligned box: center and extents).
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        // Slab test. distance = entry distance along the ray (negative when the ray starts inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                double t1 = (lo[i] - o[i]) / (double)d[i], t2 = (hi[i] - o[i]) / (double)d[i];
                tNear = Math.Max(tNear, Math.Min(t1, t2));
                tFar = Math.Min(tFar, Math.Max(t1, t2));
            }
            if (tNear > tFar || tFar < 0)
            {
                distance = 0f;
                return false;
            }
            distance = double.IsNegativeInfinity(tNear) ? 0f : (float)tNear;
            return true;
        }

        public override string ToString()
        {
            return "Center: " + m_Center + ", Extents: " + m_Extents;
        }
    }
}
