// Stand-in for Unity's Camera: its settings stored, and screen/world/viewport conversions from its transform and field of view.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The camera looks along its transform's +Z with +Y up. Viewport (0,0) is the bottom left,
    /// (1,1) the top right; screen points are viewport points times the camera's pixel rect
    /// (rect times Screen.width/height); the z of a viewport or screen point is the distance in
    /// world units in front of the camera. The field of view is vertical, 60 degrees.
    /// </summary>
    public class Camera : Behaviour
    {
        float fieldOfViewValue = 60f;
        float nearClipPlaneValue = 0.3f;

        bool orthographicValue;
        float orthographicSizeValue = 5f;
        float aspectOverride = -1f;

        Rect rectValue = new Rect(0f, 0f, 1f, 1f);

        public Camera() { }

        public float nearClipPlane { get { return nearClipPlaneValue; } set { nearClipPlaneValue = value; } }

        /// <summary>Width over height: the pixel rect's unless set.</summary>
        public float aspect
        {
            get
            {
                if (aspectOverride > 0f) return aspectOverride;
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { aspectOverride = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = Screen.width, h = Screen.height;
                return new Rect(rectValue.x * w, rectValue.y * h, rectValue.width * w, rectValue.height * h);
            }
            set
            {
                float w = Screen.width, h = Screen.height;
                rectValue = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera"; failing that, the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var all = Live();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        static List<Camera> Live()
        {
            var found = new List<Camera>();
            foreach (var go in Host.AllGameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.ComponentList)
                {
                    var cam = c as Camera;
                    if (cam != null && !cam.destroyed && cam.enabled) found.Add(cam);
                }
            }
            return found;
        }

        // ---- conversions ----

        /// <summary>The point in camera space: x right, y up, z forward (distance in front), no scale.</summary>
        Vector3 ToCamera(Vector3 world)
        {
            var t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }

        Vector3 FromCamera(Vector3 local)
        {
            var t = transform;
            return t.position + t.rotation * local;
        }

        /// <summary>Half the view's height and width at distance z (constant when orthographic).</summary>
        void HalfSize(float z, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographicValue ? orthographicSizeValue : z * Mathf.Tan(fieldOfViewValue * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            float hw, hh;
            HalfSize(c.z, out hw, out hh);
            if (Mathf.Abs(hh) < 1e-12f || Mathf.Abs(hw) < 1e-12f) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(0.5f + 0.5f * c.x / hw, 0.5f + 0.5f * c.y / hh, c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfSize(position.z, out hw, out hh);
            var c = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
            return FromCamera(c);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>From the near plane through the viewport point: away from the camera when perspective, along its forward when orthographic.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlaneValue));
            Vector3 dir = orthographicValue ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
