// Stand-in only (no Unity counterpart): the host's finger. It presses, drags and releases on the game's UI and objects as Unity's input module would, sending the pointer events through ExecuteEvents.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The example and the tests press the game's UI and objects with these calls. Each call is one input-module step
    /// (they do not step frames; call Host.Frame() between them where the game waits for frames).
    /// Target calls (Click, Down, Move, Up, BeginDrag, Drag, EndDrag) act on the given object as if the pointer were over
    /// it; the *At calls find the object under a screen point through the active raycasters (GraphicRaycaster,
    /// PhysicsRaycaster) as Unity does. The default pointer id is -1 (the mouse);
    /// it behaves as a touch: the pointer leaves its object when released.
    /// </summary>
    public static class PointerInput
    {
        public const int DefaultPointerId = -1;

        /// <summary>Two presses on the same object closer than this (in unscaled seconds) count as a double click.</summary>
        const float DoubleClickTime = 0.3f;

        static readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        static readonly HashSet<int> pressed = new HashSet<int>();

        static PointerInput()
        {
            Host.Resetting += () => { pointers.Clear(); pressed.Clear(); };
        }

        /// <summary>The event data of a pointer (kept between presses), or null if it was never used.</summary>
        public static PointerEventData GetPointer(int pointerId = DefaultPointerId)
        {
            PointerEventData data;
            return pointers.TryGetValue(pointerId, out data) ? data : null;
        }

        // ----- whether a pointer can land on an object -----

        /// <summary>
        /// Whether a press on the target lands: it is active in the hierarchy; if it has a Graphic, that graphic is a
        /// raycast target, active and enabled, and no CanvasGroup above blocks raycasts.
        /// </summary>
        public static bool Lands(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            var graphic = target.GetComponent<Graphic>();
            if (graphic != null)
                return graphic.raycastTarget && graphic.Raycast(ScreenPointOf(target), null);
            return CanvasGroup.AllowsRaycasts(target);
        }

        /// <summary>Where the target shows on the screen: a UI element's rect centre through its canvas, else the object's position through the event camera.</summary>
        public static Vector2 ScreenPointOf(GameObject target)
        {
            if (target == null) return Vector2.zero;
            var rt = target.transform as RectTransform;
            var canvas = rt == null ? null : target.GetComponentInParent<Canvas>();
            if (rt != null && canvas != null)
            {
                canvas.rootCanvas.SyncPlacement();
                var world = rt.TransformPoint(rt.rect.center);
                return RectTransformUtility.WorldToScreenPoint(canvas.EventCamera, world);
            }
            var cam = WorldCamera();
            if (cam == null) return Vector2.zero;
            return cam.WorldToScreenPoint(target.transform.position);
        }

        static Camera WorldCamera()
        {
            foreach (var r in BaseRaycaster.ActiveRaycasters())
                if (r is PhysicsRaycaster && r.IsActive() && r.eventCamera != null) return r.eventCamera;
            return Camera.main;
        }

        // ----- raycasting at a screen point -----

        /// <summary>Every hit under the screen point from the active raycasters, the one Unity would pick first.</summary>
        public static List<RaycastResult> RaycastAll(Vector2 screenPosition)
        {
            var data = new PointerEventData(EventSystem.current) { position = screenPosition };
            var results = new List<RaycastResult>();
            foreach (var module in BaseRaycaster.ActiveRaycasters())
                if (module != null && module.IsActive())
                    module.Raycast(data, results);
            results.Sort(EventSystem.RaycastComparer);
            return results;
        }

        /// <summary>The first hit under the screen point (default when nothing is hit).</summary>
        public static RaycastResult Raycast(Vector2 screenPosition)
        {
            var all = RaycastAll(screenPosition);
            return all.Count > 0 ? all[0] : new RaycastResult { screenPosition = screenPosition };
        }

        /// <summary>The raycast for a target: a raycaster's hit on it (or a child of it) at the point when there is one, else one made up at its position.</summary>
        static RaycastResult ResultFor(GameObject target, Vector2 screenPosition)
        {
            if (target == null) return new RaycastResult { screenPosition = screenPosition };
            foreach (var hit in RaycastAll(screenPosition))
                if (hit.gameObject != null && hit.gameObject.transform.IsChildOf(target.transform))
                {
                    var h = hit;
                    h.gameObject = target;
                    return h;
                }
            BaseRaycaster module = null;
            if (target.transform is RectTransform)
                module = target.GetComponentInParent<GraphicRaycaster>();
            if (module == null)
                foreach (var r in BaseRaycaster.ActiveRaycasters())
                    if (r is PhysicsRaycaster && r.IsActive()) { module = r; break; }
            var cam = module == null ? null : module.eventCamera;
            return new RaycastResult
            {
                gameObject = target,
                module = module,
                worldPosition = target.transform.position,
                worldNormal = Vector3.zero,
                distance = cam == null ? 0f : (target.transform.position - cam.transform.position).magnitude,
                screenPosition = screenPosition
            };
        }

        // ----- the input module's steps -----

        static PointerEventData GetOrCreate(int pointerId)
        {
            PointerEventData data;
            if (!pointers.TryGetValue(pointerId, out data))
            {
                data = new PointerEventData(EventSystem.current) { pointerId = pointerId };
                pointers[pointerId] = data;
            }
            return data;
        }

        static void SetPosition(PointerEventData data, Vector2 screenPosition, RaycastResult raycast)
        {
            data.delta = screenPosition - data.position;
            data.position = screenPosition;
            data.pointerCurrentRaycast = raycast;
        }

        /// <summary>Presses on the target at the point: pointer enter, select, pointer down (bubbling up to the nearest handler), and the potential drag. Returns the event data, or null if the press does not land (see Lands).</summary>
        public static PointerEventData Down(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            if (!Lands(target)) return null;
            return Press(target, screenPosition, ResultFor(target, screenPosition), pointerId);
        }

        /// <summary>Down with the target's own screen point.</summary>
        public static PointerEventData Down(GameObject target) { return Down(target, ScreenPointOf(target)); }

        static PointerEventData Press(GameObject target, Vector2 screenPosition, RaycastResult raycast, int pointerId)
        {
            if (pressed.Contains(pointerId))
                Release(GetPointer(pointerId), GetPointer(pointerId).pointerCurrentRaycast.gameObject);

            var data = GetOrCreate(pointerId);
            data.Reset();
            data.position = screenPosition;
            data.pointerCurrentRaycast = raycast;
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = screenPosition;
            data.pointerPressRaycast = raycast;
            data.button = PointerEventData.InputButton.Left;
            pressed.Add(pointerId);

            DeselectIfSelectionChanged(target, data);
            HandlePointerExitAndEnter(data, target);

            var newPressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (newPressed == null)
                newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);

            float time = Time.unscaledTime;
            if (newPressed != null && newPressed == data.lastPress)
            {
                if (time - data.clickTime < DoubleClickTime) data.clickCount++;
                else data.clickCount = 1;
            }
            else
            {
                data.clickCount = 1;
            }
            data.clickTime = time;

            data.pointerPress = newPressed;
            data.rawPointerPress = target;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return data;
        }

        /// <summary>
        /// Moves the pointer over the target to the point, as a frame of Unity's input module does: enter/exit, and while
        /// pressed, begin drag once past EventSystem.pixelDragThreshold (10 without an EventSystem), then drag.
        /// </summary>
        public static PointerEventData Move(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            return MoveTo(target, screenPosition, ResultFor(target, screenPosition), pointerId);
        }

        static PointerEventData MoveTo(GameObject target, Vector2 screenPosition, RaycastResult raycast, int pointerId)
        {
            var data = GetOrCreate(pointerId);
            SetPosition(data, screenPosition, raycast);
            HandlePointerExitAndEnter(data, target);
            if (!pressed.Contains(pointerId) || data.pointerDrag == null || !data.IsPointerMoving()) return data;

            if (!data.dragging && ShouldStartDrag(data))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.dragging)
            {
                CancelPressForDrag(data);
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
            return data;
        }

        static bool ShouldStartDrag(PointerEventData data)
        {
            if (!data.useDragThreshold) return true;
            int threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
            return (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold;
        }

        /// <summary>Once a drag starts on another object than the pressed one, the press ends without a click (Unity).</summary>
        static void CancelPressForDrag(PointerEventData data)
        {
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
        }

        /// <summary>
        /// Starts a drag now, whatever the distance moved: presses on the target first if the pointer is not down. The drag
        /// goes to the nearest IDragHandler of the pressed object, as in Unity; when there is none, to the nearest object that
        /// handles begin, drag or end drag (a leniency of this stand-in).
        /// </summary>
        public static PointerEventData BeginDrag(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            if (!pressed.Contains(pointerId) && Down(target, screenPosition, pointerId) == null) return null;
            var data = GetOrCreate(pointerId);
            SetPosition(data, screenPosition, ResultFor(target, screenPosition));
            HandlePointerExitAndEnter(data, target);
            StartDrag(data);
            return data;
        }

        static void StartDrag(PointerEventData data)
        {
            if (data.dragging) return;
            if (data.pointerDrag == null)
            {
                var from = data.rawPointerPress;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IBeginDragHandler>(from)
                    ?? ExecuteEvents.GetEventHandler<IEndDragHandler>(from);
            }
            if (data.pointerDrag == null) return;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            data.dragging = true;
        }

        /// <summary>Drags to the point over the target (beginning the drag, and pressing, first if needed); sends the drag event even when the pointer did not move.</summary>
        public static PointerEventData Drag(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            if (!pressed.Contains(pointerId) && Down(target, screenPosition, pointerId) == null) return null;
            var data = GetOrCreate(pointerId);
            SetPosition(data, screenPosition, ResultFor(target, screenPosition));
            HandlePointerExitAndEnter(data, target);
            StartDrag(data);
            if (!data.dragging) return data;
            CancelPressForDrag(data);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            return data;
        }

        /// <summary>Ends a drag: Unity ends drags on release, so this is Up (pointer up, drop on the target, end drag).</summary>
        public static PointerEventData EndDrag(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            return Up(target, screenPosition, pointerId);
        }

        /// <summary>
        /// Releases the pointer over the target at the point: pointer up on the pressed object; a click when it is released
        /// over the same click handler and not dragged, or else a drop on the target when dragging; end drag; then the
        /// pointer leaves. Returns null when the pointer was not down.
        /// </summary>
        public static PointerEventData Up(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            return UpAt(target, screenPosition, ResultFor(target, screenPosition), pointerId);
        }

        /// <summary>Releases the pointer where it is, over the object it was last over.</summary>
        public static PointerEventData Up(int pointerId = DefaultPointerId)
        {
            var data = GetPointer(pointerId);
            if (data == null || !pressed.Contains(pointerId)) return null;
            return UpAt(data.pointerCurrentRaycast.gameObject, data.position, data.pointerCurrentRaycast, pointerId);
        }

        static PointerEventData UpAt(GameObject target, Vector2 screenPosition, RaycastResult raycast, int pointerId)
        {
            if (!pressed.Contains(pointerId)) return null;
            var data = GetOrCreate(pointerId);
            SetPosition(data, screenPosition, raycast);
            Release(data, target);
            return data;
        }

        static void Release(PointerEventData data, GameObject currentOverGo)
        {
            pressed.Remove(data.pointerId);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);

            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(currentOverGo, data, ExecuteEvents.dropHandler);

            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;

            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);

            data.dragging = false;
            data.pointerDrag = null;

            // A finger lifted leaves what it was over.
            HandlePointerExitAndEnter(data, null);
        }

        /// <summary>
        /// Clicks the target as a player would: down and up on it at its screen point. The click reaches the nearest
        /// IPointerClickHandler up the hierarchy (a Button invokes onClick when active and interactable). Returns whether
        /// the click landed (see Lands): a graphic that is not a raycast target, or under a CanvasGroup that blocks no
        /// raycasts, or an inactive object, gets nothing.
        /// </summary>
        public static bool Click(GameObject target, int pointerId = DefaultPointerId)
        {
            return Click(target, ScreenPointOf(target), pointerId);
        }

        public static bool Click(GameObject target, Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            if (Down(target, screenPosition, pointerId) == null) return false;
            Up(target, screenPosition, pointerId);
            return true;
        }

        /// <summary>Clicks a component's GameObject.</summary>
        public static bool Click(Component target) { return target != null && Click(target.gameObject); }

        // ----- the same at screen points, through the raycasters -----

        /// <summary>Presses whatever the raycasters find at the point (nothing is pressed when nothing is hit). Returns the event data, or null.</summary>
        public static PointerEventData DownAt(Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            var hit = Raycast(screenPosition);
            if (hit.gameObject == null)
            {
                var data = GetOrCreate(pointerId);
                SetPosition(data, screenPosition, hit);
                HandlePointerExitAndEnter(data, null);
                return null;
            }
            return Press(hit.gameObject, screenPosition, hit, pointerId);
        }

        public static PointerEventData MoveAt(Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            var hit = Raycast(screenPosition);
            return MoveTo(hit.gameObject, screenPosition, hit, pointerId);
        }

        public static PointerEventData UpAt(Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            var hit = Raycast(screenPosition);
            return UpAt(hit.gameObject, screenPosition, hit, pointerId);
        }

        /// <summary>Clicks whatever is at the point; returns the object clicked, or null.</summary>
        public static GameObject ClickAt(Vector2 screenPosition, int pointerId = DefaultPointerId)
        {
            var data = DownAt(screenPosition, pointerId);
            if (data == null) return null;
            var target = data.rawPointerPress;
            UpAt(screenPosition, pointerId);
            return target;
        }

        /// <summary>
        /// A finger drag from one point to another: down at the start, then moves in equal steps (stepping framesPerStep
        /// frames before each), then up at the end. Returns whether something was pressed.
        /// </summary>
        public static bool DragAt(Vector2 from, Vector2 to, int steps = 5, int framesPerStep = 1, int pointerId = DefaultPointerId)
        {
            if (DownAt(from, pointerId) == null) return false;
            steps = Mathf.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                for (int f = 0; f < framesPerStep; f++) Host.Frame();
                MoveAt(Vector2.Lerp(from, to, (float)i / steps), pointerId);
            }
            for (int f = 0; f < framesPerStep; f++) Host.Frame();
            UpAt(to, pointerId);
            return true;
        }

        /// <summary>The same drag on a given object: down on it, moves over it, up over the release target (the object itself when null).</summary>
        public static bool DragObject(GameObject target, Vector2 from, Vector2 to, int steps = 5, int framesPerStep = 1, GameObject releaseOver = null, int pointerId = DefaultPointerId)
        {
            if (Down(target, from, pointerId) == null) return false;
            steps = Mathf.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                for (int f = 0; f < framesPerStep; f++) Host.Frame();
                Move(i == steps && releaseOver != null ? releaseOver : target, Vector2.Lerp(from, to, (float)i / steps), pointerId);
            }
            for (int f = 0; f < framesPerStep; f++) Host.Frame();
            Up(releaseOver ?? target, to, pointerId);
            return true;
        }

        // ----- helpers as Unity's input module has them -----

        static void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            var es = EventSystem.current;
            if (es == null) return;
            var selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandlerGO != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null, pointerEvent);
        }

        static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null) return null;
            for (var t1 = g1.transform; t1 != null; t1 = t1.parent)
                for (var t2 = g2.transform; t2 != null; t2 = t2.parent)
                    if (t1 == t2) return t1.gameObject;
            return null;
        }

        static void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || data.pointerEnter == null)
            {
                foreach (var h in data.hovered.ToArray())
                    ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (newEnterTarget == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }

            if (data.pointerEnter == newEnterTarget) return;

            var commonRoot = FindCommonRoot(data.pointerEnter, newEnterTarget);
            if (data.pointerEnter != null)
            {
                for (var t = data.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }

            data.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
    }
}
