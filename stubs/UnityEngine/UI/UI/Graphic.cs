// Stand-in for Unity UI's Graphic, MaskableGraphic, Image, Text and GraphicRaycaster: the fields the game sets are stored and read back; nothing is drawn. GraphicRaycaster picks graphics under a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        static Graphic() { Host.Resetting += () => s_DefaultUI = null; }

        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        Color m_Color = Color.white;
        [SerializeField]
        bool m_RaycastTarget = true;

        /// <summary>The shared material graphics use when none is set (Unity's "UI/Default").</summary>
        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                    s_DefaultUI.name = "Default UI Material";
                }
                return s_DefaultUI;
            }
        }

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        /// <summary>The material set on this graphic, or the default one when none is set (never null).</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The nearest enabled Canvas at or above this graphic.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    foreach (var c in t.GetComponents<Canvas>())
                        if (c.enabled) return c;
                return null;
            }
        }

        /// <summary>The order in which the graphic is drawn inside its canvas (later is on top), or -1 when not under a canvas.</summary>
        public int depth
        {
            get
            {
                var c = canvas;
                if (c == null || !IsActive()) return -1;
                var all = c.GetComponentsInChildren<Graphic>();
                return System.Array.IndexOf(all, this);
            }
        }

        /// <summary>Nothing is drawn: the dirty calls are counted so a test may see that a change asked for a redraw.</summary>
        public int dirtyCount { get; private set; }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { dirtyCount++; }
        public virtual void SetVerticesDirty() { dirtyCount++; }
        public virtual void SetMaterialDirty() { dirtyCount++; }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate update) { }

        /// <summary>Whether a raycast at the point may hit this graphic: it is active and no CanvasGroup above blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            return CanvasGroup.AllowsRaycasts(gameObject);
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField]
        bool m_Maskable = true;

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        Type m_Type = Type.Simple;
        [SerializeField]
        bool m_PreserveAspect;
        [SerializeField]
        FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField]
        float m_FillAmount = 1f;
        [SerializeField]
        bool m_FillClockwise = true;
        [SerializeField]
        int m_FillOrigin;

        [System.NonSerialized]
        Sprite m_OverrideSprite;

        public Image() { }

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        /// <summary>The sprite shown: the override when set, else sprite.</summary>
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; SetVerticesDirty(); } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; SetVerticesDirty(); } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; SetVerticesDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        int m_FontSize = 14;

        public Text() { }

        /// <summary>Never null: setting null stores an empty string, as Unity does.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? string.Empty;
                if (m_Text == v) return;
                m_Text = v;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
    }

    /// <summary>Picks the raycast-target graphics of its canvas under a screen point, topmost (last drawn) first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField]
        bool m_IgnoreReversedGraphics = true;

        public bool ignoreReversedGraphics { get { return m_IgnoreReversedGraphics; } set { m_IgnoreReversedGraphics = value; } }

        Canvas Canvas { get { return GetComponent<Canvas>(); } }

        public override Camera eventCamera
        {
            get
            {
                var c = Canvas;
                return c == null ? null : c.EventCamera;
            }
        }

        public override int sortOrderPriority
        {
            get
            {
                var c = Canvas;
                return c != null && c.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        public override int renderOrderPriority
        {
            get
            {
                var c = Canvas;
                return c != null && c.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.sortingOrder : base.renderOrderPriority;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = Canvas;
            if (canvas == null || !canvas.isActiveAndEnabled) return;
            canvas.rootCanvas.SyncPlacement();
            var cam = eventCamera;
            var pos = eventData.position;
            var hits = new List<RaycastResult>();
            var graphics = canvas.GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.IsActive()) continue;
                var rt = g.rectTransform;
                if (rt == null) continue;
                Vector3 world;
                if (!RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, pos, cam, out world)) continue;
                if (!rt.rect.Contains((Vector2)rt.InverseTransformPoint(world))) continue;
                if (m_IgnoreReversedGraphics && cam != null && Vector3.Dot(cam.transform.forward, rt.forward) < 0f) continue;
                if (!g.Raycast(pos, cam)) continue;
                hits.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    distance = cam == null ? 0f : (world - cam.transform.position).magnitude,
                    screenPosition = pos,
                    depth = i,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder,
                    worldPosition = world,
                    worldNormal = -rt.forward
                });
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var h in hits)
            {
                var r = h;
                r.index = resultAppendList.Count;
                resultAppendList.Add(r);
            }
        }
    }
}
