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

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Nothing is drawn: the dirty calls are counted so a test may see that a change asked for a redraw.</summary>
        public int dirtyCount { get; private set; }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { dirtyCount++; }
        public virtual void SetVerticesDirty() { dirtyCount++; }
        public virtual void SetMaterialDirty() { dirtyCount++; }

        /// <summary>Whether a raycast at the point may hit this graphic: it is active and no CanvasGroup above blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            return CanvasGroup.AllowsRaycasts(gameObject);
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        Sprite m_Sprite;

        public Image() { }

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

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
    }

    /// <summary>Picks the raycast-target graphics of its canvas under a screen point, topmost (last drawn) first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField]
        bool m_IgnoreReversedGraphics = true;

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
                if (!rt.rect.Contains(rt.InverseTransformPoint(world))) continue;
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
