// Stand-in for Unity's Rigidbody and its enums: fields kept and read back, forces folded into velocity, no simulation.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ForceMode also has VelocityChange = 2, which this stub leaves out.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        /// <summary>
        /// Unity also defines the combined values FreezePosition, FreezeRotation and FreezeAll;
        /// here the single-axis flags must be ORed together.
        /// </summary>
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,

        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
    }

    /// <summary>
    /// A body's physical settings. Nothing moves it: AddForce and kin change velocity by the
    /// ForceMode's rule (Force and Acceleration over one fixed step, Impulse at
    /// once), kinematic bodies ignore forces, forces leave frozen axes alone, spin is capped at 7, Unity's default maxAngularVelocity.
    /// </summary>
    public class Rigidbody : Component
    {
        Vector3 velocityValue;
        Vector3 angularVelocityValue;
        /// <summary>
        /// No property sets this, so mass stays 1 and Force and Impulse divide by 1; Unity's
        /// Rigidbody exposes mass as a settable property, defaulting to 1.
        /// </summary>
        float massValue = 1f;
        float dragValue;
        float angularDragValue = 0.05f;
        bool useGravityValue = true;
        bool isKinematicValue;

        float maxAngularVelocityValue = 7f;

        RigidbodyConstraints constraintsValue = RigidbodyConstraints.None;

        public Rigidbody() { }

        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; } }
        public Vector3 angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; } }

        public float drag { get { return dragValue; } set { dragValue = value; } }
        public float angularDrag { get { return angularDragValue; } set { angularDragValue = value; } }
        public bool useGravity { get { return useGravityValue; } set { useGravityValue = value; } }
        public bool isKinematic { get { return isKinematicValue; } set { isKinematicValue = value; } }

        public RigidbodyConstraints constraints { get { return constraintsValue; } set { constraintsValue = value; } }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematicValue) return;
            velocity = velocityValue + FreezeLinear(Change(force, mode));
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematicValue) return;
            // Torque goes through the same mass-based Change as force, whereas Unity scales torque
            // by the body's inertia tensor.
            var v = angularVelocityValue + FreezeAngular(Change(torque, mode));
            angularVelocity = v.magnitude > maxAngularVelocityValue ? v.normalized * maxAngularVelocityValue : v;
        }
        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }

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
