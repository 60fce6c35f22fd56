// Stand-in for Unity's Canvas and CanvasGroup: render settings stored; a root canvas not in world space takes the screen's size and place, and groups gate interaction and raycasts below them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        Camera m_Camera;
        float m_PlaneDistance = 100f;

        int m_SortingOrder;
        int m_SortingLayerID;
        float m_ScaleFactor = 1f;

        public Canvas() { }

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; Resync(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; Resync(); } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

        /// <summary>No Canvas above this one.</summary>
        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return false;
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) root = c;
                }
                return root;
            }
        }

        /// <summary>The camera that draws and picks this canvas: none for an overlay (or a camera canvas with no camera).</summary>
        internal Camera EventCamera
        {
            get
            {
                var root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.m_RenderMode == RenderMode.ScreenSpaceCamera && root.m_Camera == null) return null;
                return root.m_Camera;
            }
        }

        /// <summary>A root canvas not in world space has its rect set from the screen.</summary>
        internal bool DrivesRect { get { return m_RenderMode != RenderMode.WorldSpace && isRootCanvas; } }

        static Vector2 ScreenSize { get { return new Vector2(Screen.width, Screen.height); } }

        internal void SyncSize(RectTransform rt)
        {
            var size = ScreenSize / m_ScaleFactor;
            rt.SetRectRaw(Vector2.zero, Vector2.zero, size, new Vector2(0.5f, 0.5f));
        }

        /// <summary>Puts a root canvas where Unity would: over the screen (overlay, one unit per pixel) or in front of its camera at planeDistance.</summary>
        internal void SyncPlacement()
        {
            if (!DrivesRect) return;
            var rt = transform as RectTransform;
            if (rt == null) return;
            SyncSize(rt);
            var screen = ScreenSize;
            Vector3 position;
            Quaternion rotation;
            float unitsPerPixel;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && m_Camera != null)
            {
                var cam = m_Camera;
                position = cam.ScreenToWorldPoint(new Vector3(screen.x * 0.5f, screen.y * 0.5f, m_PlaneDistance));
                var up = cam.ScreenToWorldPoint(new Vector3(screen.x * 0.5f, screen.y * 0.5f + 1f, m_PlaneDistance));
                unitsPerPixel = (up - position).magnitude;
                rotation = cam.transform.rotation;
            }
            else
            {
                position = new Vector3(screen.x * 0.5f, screen.y * 0.5f, 0f);
                unitsPerPixel = 1f;
                rotation = Quaternion.identity;
            }
            float scale = unitsPerPixel * m_ScaleFactor;
            var parentScale = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            var local = new Vector3(Div(scale, parentScale.x), Div(scale, parentScale.y), Div(scale, parentScale.z));
            if (rt.localScale != local) rt.localScale = local;
            if (rt.rotation != rotation) rt.rotation = rotation;
            if ((rt.position - position).sqrMagnitude > 1e-8f) rt.position = position;
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        void Resync()
        {
            if (gameObject != null && isActiveAndEnabled) SyncPlacement();
        }

        static readonly List<Canvas> s_Enabled = new List<Canvas>();
        static bool s_Hooked;

        static Canvas() { Host.Resetting += () => s_Enabled.Clear(); }

        internal override void CallEnable()
        {
            base.CallEnable();
            if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
            if (!s_Hooked)
            {
                // Unity places the screen-space canvases every frame before rendering; here after LateUpdate.
                s_Hooked = true;
                Host.LateUpdateHooks += ForceUpdateCanvases;
            }
            SyncPlacement();
        }

        internal override void CallDisable()
        {
            s_Enabled.Remove(this);
            base.CallDisable();
        }

        /// <summary>Places every enabled root canvas from the screen and its camera (done each frame after LateUpdate, and before any picking).</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (var c in s_Enabled.ToArray())
                if (c != null && c.isActiveAndEnabled) c.SyncPlacement();
        }
    }

    /// <summary>Fades and gates the UI below it: alpha, interactable and blocksRaycasts combine down the hierarchy unless ignoreParentGroups.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;
        bool m_IgnoreParentGroups;

        public CanvasGroup() { }

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        /// <summary>The active, enabled groups from go upward, stopping after one that ignores its parents.</summary>
        internal static List<CanvasGroup> GroupsAbove(GameObject go)
        {
            var result = new List<CanvasGroup>();
            if (go == null) return result;
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    result.Add(g);
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return result;
        }

        /// <summary>Whether the groups above allow interaction with go.</summary>
        internal static bool AllowsInteraction(GameObject go)
        {
            foreach (var g in GroupsAbove(go))
                if (!g.interactable) return false;
            return true;
        }

        /// <summary>Whether the groups above let raycasts hit go.</summary>
        internal static bool AllowsRaycasts(GameObject go)
        {
            foreach (var g in GroupsAbove(go))
                if (!g.blocksRaycasts) return false;
            return true;
        }
    }
}
