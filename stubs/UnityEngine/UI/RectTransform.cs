// Stand-in for Unity's RectTransform and RectTransformUtility: anchors, pivot, size and anchored position over the Transform, with rect computed from the parent's rect as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A Transform with a rectangle. The localPosition is the truth for where the pivot sits: anchoredPosition is
    /// localPosition minus the anchor reference point in the parent's rect. Changing anchors, pivot or size keeps the
    /// anchoredPosition of this transform and of every RectTransform below it, as Unity does.
    /// Adding a RectTransform to a GameObject (directly, or through a Graphic's or Canvas's RequireComponent) replaces
    /// its plain Transform, keeping position, rotation, scale, parent and children.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        static RectTransform()
        {
            Host.ComponentAdded += ReplaceTransformOnAdd;
        }

        public RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { ChangeRect(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { ChangeRect(() => m_AnchorMax = value); } }
        public Vector2 sizeDelta { get { SyncCanvas(); return m_SizeDelta; } set { ChangeRect(() => m_SizeDelta = value); } }

        public Vector2 anchoredPosition
        {
            get
            {
                var lp = localPosition;
                var r = AnchorReference();
                return new Vector2(lp.x - r.x, lp.y - r.y);
            }
            set
            {
                var r = AnchorReference();
                var lp = localPosition;
                localPosition = new Vector3(value.x + r.x, value.y + r.y, lp.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set
            {
                var r = AnchorReference();
                localPosition = new Vector3(value.x + r.x, value.y + r.y, value.z);
            }
        }

        /// <summary>Lower-left corner relative to the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, m_Pivot); }
            set
            {
                ChangeRectAndPosition(() =>
                {
                    var offset = value - (anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
                    var ap = anchoredPosition;
                    m_SizeDelta -= offset;
                    return ap + Vector2.Scale(offset, Vector2.one - m_Pivot);
                });
            }
        }

        /// <summary>Upper-right corner relative to the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - m_Pivot); }
            set
            {
                ChangeRectAndPosition(() =>
                {
                    var offset = value - (anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
                    var ap = anchoredPosition;
                    m_SizeDelta += offset;
                    return ap + Vector2.Scale(offset, m_Pivot);
                });
            }
        }

        /// <summary>The rectangle in this transform's local space, its origin at the pivot.</summary>
        public Rect rect
        {
            get
            {
                SyncCanvas();
                var parentSize = ParentRect().size;
                var size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // ----- internals -----

        /// <summary>The parent's rect, or an empty rect when the parent is not a RectTransform.</summary>
        internal Rect ParentRect()
        {
            var p = parent as RectTransform;
            return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
        }

        /// <summary>Where the pivot sits in the parent's space when anchoredPosition is zero.</summary>
        Vector2 AnchorReference()
        {
            var pr = ParentRect();
            var lerp = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            return pr.min + Vector2.Scale(pr.size, lerp);
        }

        void ChangeRect(Action change)
        {
            ChangeRectAndPosition(() => { change(); return null; });
        }

        /// <summary>
        /// Applies a change of anchors, pivot or size, then puts this transform (at the anchored position the change
        /// returns, or the one it had) and every RectTransform below it back at their anchored positions.
        /// </summary>
        void ChangeRectAndPosition(Func<Vector2?> change)
        {
            var below = new List<KeyValuePair<RectTransform, Vector2>>();
            CollectAnchored(this, below);
            var own = anchoredPosition;
            anchoredPosition = change() ?? own;
            foreach (var pair in below)
                if (pair.Key != null) pair.Key.anchoredPosition = pair.Value;
            hasChanged = true;
        }

        static void CollectAnchored(RectTransform rt, List<KeyValuePair<RectTransform, Vector2>> into)
        {
            foreach (var child in rt.Children)
            {
                var c = child as RectTransform;
                if (c == null) continue;
                into.Add(new KeyValuePair<RectTransform, Vector2>(c, c.anchoredPosition));
                CollectAnchored(c, into);
            }
        }

        /// <summary>Sets the rect fields without moving anything (used when a root canvas follows the screen).</summary>
        internal void SetRectRaw(Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta, Vector2 pivot)
        {
            if (m_AnchorMin == anchorMin && m_AnchorMax == anchorMax && m_SizeDelta == sizeDelta && m_Pivot == pivot) return;
            var below = new List<KeyValuePair<RectTransform, Vector2>>();
            CollectAnchored(this, below);
            m_AnchorMin = anchorMin; m_AnchorMax = anchorMax; m_SizeDelta = sizeDelta; m_Pivot = pivot;
            foreach (var pair in below)
                if (pair.Key != null) pair.Key.anchoredPosition = pair.Value;
        }

        bool syncing;

        /// <summary>A root canvas that is not in world space takes the screen's size, as Unity drives it.</summary>
        void SyncCanvas()
        {
            if (syncing || gameObject == null) return;
            var canvas = gameObject.GetComponent<Canvas>();
            if (canvas == null || !canvas.DrivesRect) return;
            syncing = true;
            try { canvas.SyncSize(this); }
            finally { syncing = false; }
        }

        /// <summary>Gives a GameObject a RectTransform in place of its Transform when one is added as a component.</summary>
        static void ReplaceTransformOnAdd(Component added)
        {
            var rt = added as RectTransform;
            if (rt == null) return;
            var go = rt.gameObject;
            if (go == null) return;
            var list = go.ComponentList;
            if (list.Count == 0 || ReferenceEquals(list[0], rt)) return;
            var old = list[0] as Transform;
            if (old == null) return;
            if (old is RectTransform)
            {
                // Already has one: a second RectTransform is not allowed.
                list.Remove(rt);
                rt.destroyed = true;
                Host.RaiseComponentRemoved(rt);
                return;
            }

            var oldParent = old.parent;
            int sibling = old.GetSiblingIndex();
            var children = old.Children.ToArray();
            bool hadChanged = old.hasChanged;

            list.Remove(rt);
            list[0] = rt;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            old.SetParentRaw(null);
            if (oldParent != null)
            {
                rt.SetParentRaw(oldParent);
                oldParent.Children.Remove(rt);
                oldParent.Children.Insert(Math.Min(sibling, oldParent.Children.Count), rt);
            }
            foreach (var child in children)
                child.SetParentRaw(rt);
            rt.hasChanged = hadChanged;
            old.destroyed = true;
            Host.RaiseComponentRemoved(old);
        }
    }

    /// <summary>Stand-in for Unity's RectTransformUtility: screen points and rectangles, through a camera or (null) the screen itself.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (rect == null) return false;
            var ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float enter;
            if (!plane.Raycast(ray, out enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            var pos = new Vector3(screenPos.x, screenPos.y, -100f);
            return new Ray(pos, Vector3.forward);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }
    }
}
