// Stand-in for Unity's EventSystem, UIBehaviour, BaseRaycaster and PhysicsRaycaster: selection and the raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a MonoBehaviour with Unity's overridable lifecycle methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }

        protected UIBehaviour() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        static EventSystem() { Host.Resetting += () => s_EventSystems.Clear(); }

        [SerializeField]
        GameObject m_FirstSelected;

        [SerializeField]
        int m_DragThreshold = 10;

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        /// <summary>The first enabled EventSystem (the one enabled earliest), or null.</summary>
        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                // An EventSystem that is not in the list is ignored silently in this stub, where
                // Unity logs an error for it.
                int index = s_EventSystems.IndexOf(value);
                if (index >= 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        /// <summary>Deselects the old object and selects the new one, sending IDeselectHandler and ISelectHandler.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made while a select or deselect handler runs returns silently here,
            // while Unity logs an error before returning.
            if (m_SelectionGuard) return;
            if (selected == m_CurrentSelected) return;
            m_SelectionGuard = true;
            try
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        internal static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
        {
            // Unity first orders results from different raycasters by the depth of their event
            // cameras, deeper camera first; this stub skips that step and starts with
            // sortOrderPriority.
            if (lhs.module != rhs.module)
            {
                if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                    return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
                    return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
            }
            if (lhs.sortingLayer != rhs.sortingLayer)
                return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
            if (lhs.sortingOrder != rhs.sortingOrder)
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            if (lhs.depth != rhs.depth && lhs.module != null && rhs.module != null && lhs.module.rootRaycaster == rhs.module.rootRaycaster)
                return rhs.depth.CompareTo(lhs.depth);
            if (lhs.distance != rhs.distance)
                return lhs.distance.CompareTo(rhs.distance);
            return lhs.index.CompareTo(rhs.index);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_EventSystems.Contains(this)) s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected);
        }

        public override string ToString()
        {
            return "<b>Selected:</b>" + currentSelectedGameObject;
        }
    }

    /// <summary>Base of the raycasters: each active one is asked by PointerInput.RaycastAll.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        static BaseRaycaster() { Host.Resetting += () => s_Raycasters.Clear(); }

        internal static List<BaseRaycaster> ActiveRaycasters() { return new List<BaseRaycaster>(s_Raycasters); }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public virtual int renderOrderPriority { get { return int.MinValue; } }
        public virtual BaseRaycaster rootRaycaster { get { return this; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Raycasters.Contains(this)) s_Raycasters.Add(this);
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }

        public override string ToString()
        {
            return "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority + "\nrenderOrderPriority: " + renderOrderPriority;
        }
    }

    /// <summary>Hits the colliders under the pointer through the camera on the same object, filtered by eventMask.</summary>
    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        protected const int kNoEventMaskSet = -1;

        [SerializeField]
        protected LayerMask m_EventMask = kNoEventMaskSet;

        Camera m_EventCamera;
        RaycastHit[] m_Hits = new RaycastHit[64];

        public override Camera eventCamera
        {
            get
            {
                if (m_EventCamera == null) m_EventCamera = GetComponent<Camera>();
                return m_EventCamera;
            }
        }

        public LayerMask eventMask { get { return m_EventMask; } set { m_EventMask = value; } }
        /// <summary>
        /// Unity combines this with the event camera's culling mask (cullingMask &amp; eventMask),
        /// but this stub returns eventMask alone, so layers the camera does not render can still be
        /// hit.
        /// </summary>
        public int finalEventMask { get { return m_EventMask; } }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = eventCamera;
            if (cam == null) return;
            var ray = cam.ScreenPointToRay(eventData.position);
            // The ray runs to infinity here, while Unity limits its length to the camera's far
            // clip distance minus its near clip distance.
            int count = Physics.RaycastNonAlloc(ray, m_Hits, Mathf.Infinity, finalEventMask);
            var hits = new List<RaycastHit>();
            for (int i = 0; i < count && i < m_Hits.Length; i++) hits.Add(m_Hits[i]);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            for (int i = 0; i < hits.Count; i++)
            {
                var hit = hits[i];
                if (hit.collider == null) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.collider.gameObject,
                    module = this,
                    distance = hit.distance,
                    worldPosition = hit.point,
                    worldNormal = hit.normal,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    sortingLayer = 0,
                    sortingOrder = 0
                });
            }
        }
    }
}
