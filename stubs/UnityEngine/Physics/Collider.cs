// Stand-in for Unity's colliders (Collider, BoxCollider, CapsuleCollider, MeshCollider) and PhysicMaterial: shapes kept as fields, world bounds as axis-aligned boxes.

namespace UnityEngine
{
    /// <summary>
    /// A collider: its shape gives a local box, the transform turns it into a world axis-aligned box
    /// (bounds), which is what the stand-in's ray and box casts test against.
    /// </summary>
    public class Collider : Component
    {
        bool enabledValue = true;
        bool isTriggerValue;
        PhysicMaterial sharedMaterialValue;
        PhysicMaterial instanceMaterial;

        public Collider() { }

        /// <summary>A disabled collider is left out of casts and gets no trigger or collision messages.</summary>
        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        public bool isTrigger { get { return isTriggerValue; } set { isTriggerValue = value; } }

        /// <summary>The Rigidbody on this object or the nearest parent holding one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public PhysicMaterial sharedMaterial
        {
            get { return sharedMaterialValue; }
            set { sharedMaterialValue = value; instanceMaterial = null; }
        }

        /// <summary>As in Unity, reading material gives this collider its own copy of the shared material.</summary>
        public PhysicMaterial material
        {
            get
            {
                if (instanceMaterial == null || sharedMaterialValue != instanceMaterial)
                {
                    var source = sharedMaterialValue;
                    instanceMaterial = source != null ? source.Copy() : new PhysicMaterial("Default (Instance)");
                    sharedMaterialValue = instanceMaterial;
                }
                return instanceMaterial;
            }
            set { sharedMaterialValue = value; instanceMaterial = value; }
        }

        /// <summary>Whether casts and messages see this collider: enabled, on an active object, not destroyed.</summary>
        internal bool IsLive
        {
            get { return enabledValue && !destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>World axis-aligned box; empty (zero size at the origin) when the collider is disabled or its object inactive, as in Unity.</summary>
        public Bounds bounds
        {
            get { return IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
        }

        /// <summary>The shape's box in the collider's local space (before the transform).</summary>
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }

        /// <summary>The local box's eight corners through localToWorldMatrix, enclosed in an axis-aligned box.</summary>
        internal virtual Bounds WorldBounds()
        {
            return TransformBounds(LocalBounds(), transform.localToWorldMatrix);
        }

        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            // Extents of the transformed box: |M| times the local extents, axis by axis.
            var we = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(c, we * 2f);
        }

        /// <summary>The point of the collider's bounds nearest to position.</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 centerValue = Vector3.zero;
        Vector3 sizeValue = Vector3.one;

        public BoxCollider() { }

        public Vector3 center { get { return centerValue; } set { centerValue = value; } }
        public Vector3 size { get { return sizeValue; } set { sizeValue = value; } }

        internal override Bounds LocalBounds()
        {
            return new Bounds(centerValue, new Vector3(Mathf.Abs(sizeValue.x), Mathf.Abs(sizeValue.y), Mathf.Abs(sizeValue.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        Vector3 centerValue = Vector3.zero;
        float radiusValue = 0.5f;
        float heightValue = 2f;
        int directionValue = 1;

        public CapsuleCollider() { }

        internal override Bounds LocalBounds()
        {
            float d = 2f * Mathf.Abs(radiusValue);
            var size = new Vector3(d, d, d);
            size[Mathf.Clamp(directionValue, 0, 2)] = Mathf.Max(Mathf.Abs(heightValue), d);
            return new Bounds(centerValue, size);
        }
    }

    public class MeshCollider : Collider
    {
        Mesh sharedMeshValue;

        public MeshCollider() { }

        public Mesh sharedMesh { get { return sharedMeshValue; } set { sharedMeshValue = value; } }

        /// <summary>The mesh's bounds (its own, else the MeshFilter's mesh); a unit box when there is no mesh.</summary>
        internal override Bounds LocalBounds()
        {
            var mesh = sharedMeshValue;
            if (mesh == null)
            {
                var filter = GetComponent<MeshFilter>();
                if (filter != null) mesh = filter.sharedMesh;
            }
            return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public enum PhysicMaterialCombine { Average = 0 }

    /// <summary>Friction and bounce settings, stored and read back.</summary>
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() : this(string.Empty) { }
        public PhysicMaterial(string name) { this.name = name; }

        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicMaterialCombine frictionCombine = PhysicMaterialCombine.Average;
        public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;

        internal PhysicMaterial Copy()
        {
            return new PhysicMaterial(name + " (Instance)")
            {
                dynamicFriction = dynamicFriction,
                staticFriction = staticFriction,
                bounciness = bounciness,
                frictionCombine = frictionCombine,
                bounceCombine = bounceCombine,
            };
        }
    }
}
