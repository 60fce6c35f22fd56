// Stand-in for Unity's Plane (UnityEngine): infinite plane as unit normal + distance, with distance and side tests and ray casting.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// The plane of points p with Dot(normal, p) + distance == 0. The normal is kept unit length;
    /// distances to points are signed, positive on the side the normal points to.
    /// </summary>
    [Serializable]
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        /// <summary>Plane through inPoint facing inNormal.</summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        /// <summary>Plane facing inNormal whose signed distance from the world origin is d (GetDistanceToPoint(zero) == d).</summary>
        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = d;
        }

        /// <summary>Plane through three points, with normal Cross(b - a, c - a) normalised.</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        /// <summary>Signed distance: positive on the normal's side, negative behind.</summary>
        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance;
        }

        /// <summary>True when point is strictly on the side the normal points to.</summary>
        public bool GetSide(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance > 0f;
        }

        /// <summary>
        /// Intersects ray with the plane. Returns true with enter = distance along the ray when the
        /// ray hits in front of its origin. A parallel ray gives false with enter 0; a plane behind
        /// the ray gives false with enter set to that (negative) distance.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_Normal);
            float toPlane = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }

        /// <summary>Formats as "(normal:(x, y, z), distance:d)".</summary>
        public override string ToString()
        {
            return "(normal:" + MathFormat.Tuple("F2", m_Normal.x, m_Normal.y, m_Normal.z) + ", distance:" + m_Distance.ToString("F2", CultureInfo.InvariantCulture) + ")";
        }
    }
}
