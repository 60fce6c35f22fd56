// Stand-in for Unity's Rigidbody and its enums: fields kept and read back, forces folded into velocity, no simulation.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126,
    }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    /// <summary>
    /// A body's physical settings. Nothing moves it: AddForce and kin change velocity by the
    /// ForceMode's rule (Force and Acceleration over one fixed step, Impulse and VelocityChange at
    /// once; mass divides Force and Impulse), kinematic bodies ignore forces, forces leave frozen axes alone, spin is capped at maxAngularVelocity.
    /// position and rotation read and write the transform.
    /// </summary>
    public class Rigidbody : Component
    {
        Vector3 velocityValue;
        Vector3 angularVelocityValue;
        float massValue = 1f;
        float dragValue;
        float angularDragValue = 0.05f;
        bool useGravityValue = true;
        bool isKinematicValue;
        bool detectCollisionsValue = true;
        bool sleeping;
        float maxAngularVelocityValue = 7f;
        float sleepThresholdValue = 0.005f;
        Vector3 centerOfMassValue;
        Vector3 inertiaTensorValue = Vector3.one;
        RigidbodyConstraints constraintsValue = RigidbodyConstraints.None;
        RigidbodyInterpolation interpolationValue = RigidbodyInterpolation.None;
        CollisionDetectionMode collisionDetectionModeValue = CollisionDetectionMode.Discrete;

        public Rigidbody() { }

        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; sleeping = false; } }
        public Vector3 angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; sleeping = false; } }
        public float mass { get { return massValue; } set { massValue = Mathf.Max(value, 1e-7f); } }
        public float drag { get { return dragValue; } set { dragValue = value; } }
        public float angularDrag { get { return angularDragValue; } set { angularDragValue = value; } }
        public bool useGravity { get { return useGravityValue; } set { useGravityValue = value; } }
        public bool isKinematic { get { return isKinematicValue; } set { isKinematicValue = value; } }
        public bool detectCollisions { get { return detectCollisionsValue; } set { detectCollisionsValue = value; } }
        public float maxAngularVelocity { get { return maxAngularVelocityValue; } set { maxAngularVelocityValue = value; } }
        public float sleepThreshold { get { return sleepThresholdValue; } set { sleepThresholdValue = value; } }
        public Vector3 centerOfMass { get { return centerOfMassValue; } set { centerOfMassValue = value; } }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMassValue); } }
        public Vector3 inertiaTensor { get { return inertiaTensorValue; } set { inertiaTensorValue = value; } }
        public RigidbodyConstraints constraints { get { return constraintsValue; } set { constraintsValue = value; } }
        public bool freezeRotation
        {
            get { return (constraintsValue & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set
            {
                if (value) constraintsValue |= RigidbodyConstraints.FreezeRotation;
                else constraintsValue &= ~RigidbodyConstraints.FreezeRotation;
            }
        }
        public RigidbodyInterpolation interpolation { get { return interpolationValue; } set { interpolationValue = value; } }
        public CollisionDetectionMode collisionDetectionMode { get { return collisionDetectionModeValue; } set { collisionDetectionModeValue = value; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        public void Sleep() { sleeping = true; velocityValue = Vector3.zero; angularVelocityValue = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematicValue) return;
            velocity = velocityValue + FreezeLinear(Change(force, mode));
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }

        /// <summary>Torque changes angularVelocity the way force changes velocity, with mass standing in for inertia.</summary>
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematicValue) return;
            var v = angularVelocityValue + FreezeAngular(Change(torque, mode));
            angularVelocity = v.magnitude > maxAngularVelocityValue ? v.normalized * maxAngularVelocityValue : v;
        }
        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }
        public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }

        /// <summary>
        /// Pushes away from the explosion centre (lifted by upwardsModifier) with a force fading
        /// linearly to zero at radius; nothing happens beyond the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 body = worldCenterOfMass;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 offset = body - from;
            float distance = (body - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = offset.sqrMagnitude > 1e-12f ? offset.normalized : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount * (Time.fixedDeltaTime / massValue);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / massValue;
                default: return amount;
            }
        }

        Vector3 FreezeLinear(Vector3 v)
        {
            if ((constraintsValue & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            return v;
        }

        Vector3 FreezeAngular(Vector3 v)
        {
            if ((constraintsValue & RigidbodyConstraints.FreezeRotationX) != 0) v.x = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezeRotationY) != 0) v.y = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezeRotationZ) != 0) v.z = 0f;
            return v;
        }
    }
}
