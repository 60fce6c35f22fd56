// Stand-in for Unity's Physics queries (ray and box casts against colliders' world bounds), ignore lists, gravity, and the host's trigger/collision delivery.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    /// <summary>What a cast hit: point, surface normal, distance along the cast, and the collider with its transform and rigidbody.</summary>
    public struct RaycastHit
    {
        Vector3 pointValue;
        Vector3 normalValue;
        float distanceValue;
        Collider colliderValue;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            colliderValue = collider;
            pointValue = point;
            normalValue = normal;
            distanceValue = distance;
        }

        public Vector3 point { get { return pointValue; } set { pointValue = value; } }
        public Vector3 normal { get { return normalValue; } set { normalValue = value; } }
        public float distance { get { return distanceValue; } set { distanceValue = value; } }
        public Collider collider { get { return colliderValue; } }
        public Rigidbody rigidbody { get { return colliderValue != null ? colliderValue.attachedRigidbody : null; } }
        /// <summary>The rigidbody's transform when there is one, else the collider's (as in Unity).</summary>
        public Transform transform
        {
            get
            {
                var rb = rigidbody;
                if (rb != null) return rb.transform;
                return colliderValue != null ? colliderValue.transform : null;
            }
        }
    }

    /// <summary>One contact of a collision: where, which way (away from the other collider), and which colliders.</summary>
    public struct ContactPoint
    {
        internal Vector3 pointValue;
        internal Vector3 normalValue;
        internal Collider thisColliderValue;
        internal Collider otherColliderValue;
    }

    /// <summary>A collision as one side sees it: collider is the other side's collider.</summary>
    public class Collision
    {
        Collider colliderValue;
        Rigidbody rigidbodyValue;
        Vector3 relativeVelocityValue;

        ContactPoint[] contactsValue = new ContactPoint[0];

        public Collision() { }

        internal Collision(Collider self, Collider other, ContactPoint[] contacts)
        {
            colliderValue = other;
            rigidbodyValue = other.attachedRigidbody;
            var selfBody = self.attachedRigidbody;
            Vector3 mine = selfBody != null ? selfBody.velocity : Vector3.zero;
            Vector3 theirs = rigidbodyValue != null ? rigidbodyValue.velocity : Vector3.zero;
            relativeVelocityValue = mine - theirs;
            contactsValue = contacts;
        }

        public Collider collider { get { return colliderValue; } }

        /// <summary>The other side's rigidbody's object when it has one, else its collider's.</summary>
        public GameObject gameObject { get { return rigidbodyValue != null ? rigidbodyValue.gameObject : colliderValue?.gameObject; } }
    }

    /// <summary>
    /// Queries test the active, enabled colliders' world bounds (axis-aligned boxes). As in Unity:
    /// a ray starting inside a collider does not hit it; layer masks test 1 &lt;&lt; layer; triggers are
    /// hit (UseGlobal acts as Collide, Unity's default); the NonAlloc box
    /// casts report colliders overlapping the start with distance 0, point zero and the normal
    /// against the cast, while the single BoxCast skips them. Hits come sorted by distance.
    /// There is no simulation: the host delivers triggers and collisions with the Send* calls.
    /// </summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
        static Vector3 gravityValue = DefaultGravity;
        static bool queriesHitTriggersValue = true;
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            gravityValue = DefaultGravity;
            queriesHitTriggersValue = true;
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            ignoredPairs.Clear();
        }

        public static Vector3 gravity { get { return gravityValue; } set { gravityValue = value; } }

        // ---- ignore lists ----

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            var key = PairKey(collider1, collider2);
            if (ignore) ignoredPairs.Add(key);
            else ignoredPairs.Remove(key);
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            if (collider1 == null || collider2 == null) return false;
            return ignoredPairs.Contains(PairKey(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
                throw new ArgumentException("Layer numbers must be between 0 and 31");
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return false;
            return ignoredLayers[layer1, layer2];
        }

        static (Collider, Collider) PairKey(Collider a, Collider b)
        {
            return a.GetInstanceID() <= b.GetInstanceID() ? (a, b) : (b, a);
        }

        /// <summary>Whether contacts between the two colliders are ignored (by pair or by layers).</summary>
        static bool Ignored(Collider a, Collider b)
        {
            return GetIgnoreCollision(a, b) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        // ---- Raycast ----

        public static bool Raycast(Vector3 origin, Vector3 direction)
        {
            return Raycast(new Ray(origin, direction), float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray)
        {
            return Raycast(ray, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, float maxDistance)
        {
            return Raycast(ray, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Raycast(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = RayHits(ray, maxDistance, layerMask, queryTriggerInteraction);
            if (hits.Count == 0) { hitInfo = default(RaycastHit); return false; }
            hitInfo = hits[0];
            return true;
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results)
        {
            return RaycastNonAlloc(ray, results, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance)
        {
            return RaycastNonAlloc(ray, results, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return RaycastNonAlloc(ray, results, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Fill(RayHits(ray, maxDistance, layerMask, queryTriggerInteraction), results);
        }
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastNonAlloc(new Ray(origin, direction), results, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            return BoxCast(center, halfExtents, direction, out hitInfo, orientation, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        /// <summary>The nearest collider the box meets along the sweep; colliders it overlaps at the start are not reported.</summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = BoxHits(center, halfExtents, direction, orientation, maxDistance, layerMask, queryTriggerInteraction, false);
            if (hits.Count == 0) { hitInfo = default(RaycastHit); return false; }
            hitInfo = hits[0];
            return true;
        }

        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results)
        {
            return BoxCastNonAlloc(center, halfExtents, direction, results, Quaternion.identity, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation)
        {
            return BoxCastNonAlloc(center, halfExtents, direction, results, orientation, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance)
        {
            return BoxCastNonAlloc(center, halfExtents, direction, results, orientation, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance, int layerMask)
        {
            return BoxCastNonAlloc(center, halfExtents, direction, results, orientation, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        /// <summary>Every collider the box meets along the sweep, including those it overlaps at the start (distance 0, point zero).</summary>
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Fill(BoxHits(center, halfExtents, direction, orientation, maxDistance, layerMask, queryTriggerInteraction, true), results);
        }

        // ---- the query engine ----

        /// <summary>Colliders a query may see: live, on a layer in the mask, triggers per the interaction.</summary>
        internal static List<Collider> Candidates(int layerMask, QueryTriggerInteraction qti)
        {
            bool hitTriggers = qti == QueryTriggerInteraction.Collide
                || (qti == QueryTriggerInteraction.UseGlobal && queriesHitTriggersValue);
            var found = new List<Collider>();
            foreach (var go in Host.AllGameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if ((layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.ComponentList)
                {
                    var col = c as Collider;
                    if (col == null || !col.IsLive) continue;
                    if (col.isTrigger && !hitTriggers) continue;
                    found.Add(col);
                }
            }
            return found;
        }

        static List<RaycastHit> RayHits(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = ray.direction.normalized;
            if (dir.sqrMagnitude < 1e-12f) return hits;
            foreach (var col in Candidates(layerMask, qti))
            {
                float t;
                Vector3 normal;
                if (!RayBox(ray.origin, dir, col.WorldBounds(), out t, out normal)) continue;
                if (t > maxDistance) continue;
                hits.Add(new RaycastHit(col, ray.origin + dir * t, normal, t));
            }
            return Sorted(hits);
        }

        static List<RaycastHit> BoxHits(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction qti, bool includeInitialOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude < 1e-12f) return hits;
            // The cast box as an axis-aligned box: its extents through |R|.
            var m = Matrix4x4.Rotate(IsZero(orientation) ? Quaternion.identity : orientation);
            var he = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
            Vector3 castExtents = Collider.TransformBounds(new Bounds(Vector3.zero, he * 2f), m).extents;
            var castBox = new Bounds(center, castExtents * 2f);
            foreach (var col in Candidates(layerMask, qti))
            {
                Bounds target = col.WorldBounds();
                if (castBox.Intersects(target))
                {
                    if (includeInitialOverlaps)
                        hits.Add(new RaycastHit(col, Vector3.zero, -dir, 0f));
                    continue;
                }
                // Sweeping the box against the target is a ray from its centre against the target
                // grown by the cast box's extents.
                var grown = new Bounds(target.center, target.size + castExtents * 2f);
                float t;
                Vector3 normal;
                if (!RayBox(center, dir, grown, out t, out normal) || t > maxDistance) continue;
                // Contact: the point of the target nearest the box's centre where they touch.
                Vector3 point = target.ClosestPoint(center + dir * t);
                hits.Add(new RaycastHit(col, point, normal, t));
            }
            return Sorted(hits);
        }

        static bool IsZero(Quaternion q) { return q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f; }

        static List<RaycastHit> Sorted(List<RaycastHit> hits)
        {
            return hits.OrderBy(h => h.distance).ToList();
        }

        static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        /// <summary>
        /// Slab test of a ray (unit direction) against a box. Hits only when the ray enters the box
        /// at distance >= 0 from outside (a ray starting inside does not hit, as in Unity); gives the
        /// entry distance and the normal of the face entered.
        /// </summary>
        internal static bool RayBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 lo = box.min, hi = box.max;
            double tNear = double.NegativeInfinity, tFar = double.PositiveInfinity;
            int axis = -1;
            double axisSign = 0;
            for (int i = 0; i < 3; i++)
            {
                double o = origin[i], d = dir[i];
                if (Math.Abs(d) < 1e-12)
                {
                    if (o < lo[i] || o > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                double entrySign = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; entrySign = 1; }
                if (t1 > tNear) { tNear = t1; axis = i; axisSign = entrySign; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0) return false;
            distance = (float)tNear;
            var n = Vector3.zero;
            n[axis] = (float)axisSign;
            normal = n;
            return true;
        }

        // ---- the host's side: triggers and collisions ----

        /// <summary>Stand-in only: a and b start touching as triggers; OnTriggerEnter(other) goes to both sides. False if not delivered (a collider dead or the pair ignored).</summary>
        public static bool SendTriggerEnter(Collider a, Collider b) { return SendTrigger("OnTriggerEnter", a, b, true); }

        /// <summary>Stand-in only: OnTriggerExit(other) to both sides (also when a collider has just been disabled).</summary>
        public static bool SendTriggerExit(Collider a, Collider b) { return SendTrigger("OnTriggerExit", a, b, false); }

        /// <summary>Stand-in only: a and b start colliding; OnCollisionEnter(collision) goes to both sides, the contact placed between their bounds.</summary>
        public static bool SendCollisionEnter(Collider a, Collider b) { return SendCollision("OnCollisionEnter", a, b, null, null, true); }
        public static bool SendCollisionEnter(Collider a, Collider b, Vector3 point, Vector3 normal) { return SendCollision("OnCollisionEnter", a, b, point, normal, true); }
        /// <summary>Stand-in only: OnCollisionStay(collision) to both sides.</summary>
        public static bool SendCollisionStay(Collider a, Collider b) { return SendCollision("OnCollisionStay", a, b, null, null, true); }
        public static bool SendCollisionStay(Collider a, Collider b, Vector3 point, Vector3 normal) { return SendCollision("OnCollisionStay", a, b, point, normal, true); }

        static bool SendTrigger(string message, Collider a, Collider b, bool needLive)
        {
            if (!Deliverable(a, b, needLive)) return false;
            Deliver(a, message, b);
            Deliver(b, message, a);
            return true;
        }

        /// <summary>point and normal are the contact as a sees it (normal pointing from b towards a); b gets it flipped.</summary>
        static bool SendCollision(string message, Collider a, Collider b, Vector3? point, Vector3? normal, bool needLive)
        {
            if (!Deliverable(a, b, needLive)) return false;
            Vector3 p, n;
            if (point.HasValue) { p = point.Value; n = normal.Value.normalized; }
            else DefaultContact(a, b, out p, out n);
            var forA = new Collision(a, b, new[] { Contact(p, n, a, b) });
            var forB = new Collision(b, a, new[] { Contact(p, -n, b, a) });
            Deliver(a, message, forA);
            Deliver(b, message, forB);
            return true;
        }

        static bool Deliverable(Collider a, Collider b, bool needLive)
        {
            if (a == null || b == null) return false;
            if (needLive && (!a.IsLive || !b.IsLive)) return false;
            return !Ignored(a, b);
        }

        static ContactPoint Contact(Vector3 point, Vector3 normal, Collider self, Collider other)
        {
            return new ContactPoint { pointValue = point, normalValue = normal, thisColliderValue = self, otherColliderValue = other };
        }

        /// <summary>The contact: the point of b's box nearest a's centre; the normal from there towards a's centre (up when they coincide).</summary>
        static void DefaultContact(Collider a, Collider b, out Vector3 point, out Vector3 normal)
        {
            Bounds ab = a.WorldBounds(), bb = b.WorldBounds();
            point = bb.ClosestPoint(ab.center);
            Vector3 d = ab.center - point;
            if (d.sqrMagnitude < 1e-10f) d = ab.center - bb.center;
            normal = d.sqrMagnitude < 1e-10f ? Vector3.up : d.normalized;
        }

        /// <summary>The message goes to the behaviours of the collider's object and of its rigidbody's object (once if they are the same), enabled or not, as Unity does.</summary>
        static void Deliver(Collider self, string message, object arg)
        {
            var targets = new List<GameObject>();
            if (self.gameObject != null) targets.Add(self.gameObject);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (var c in go.ComponentsSnapshot())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed) mb.InvokeMessage(message, arg);
                }
            }
        }
    }
}
