using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Add angular velocity once on collision
/// </summary>
public class AddCollisionTorque : MonoBehaviour
{
    /// <summary>
    /// Each axis torque is picked uniformly between MinValue and MaxValue on every hit.
    /// </summary>
    public RangedFloat XTorque;
    public RangedFloat YTorque;
    public RangedFloat ZTorque;

    [SerializeField]
    bool IsEnabled = true;

    List<Rigidbody> AffectedBodies = new List<Rigidbody>();

    void OnCollisionEnter(Collision collision)
    {
        TryAddTorque(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        TryAddTorque(collision);
    }

    /// <summary>
    /// Clearing each physics step allows at most one torque per body per step.
    /// </summary>
    void FixedUpdate()
    {
        AffectedBodies.Clear();
    }

    void TryAddTorque(Collision collision)
    {
        if (IsEnabled == false)
            return;

        // A static collider has no rigidbody to spin.
        if (collision.collider.attachedRigidbody == null)
            return;

        //We don't want to affect the object more than once this frame.
        if (AffectedBodies.Contains(collision.collider.attachedRigidbody))
            return;

        AffectedBodies.Add(collision.collider.attachedRigidbody);

        float x = UnityEngine.Random.Range(XTorque.MinValue, XTorque.MaxValue);
        float y = UnityEngine.Random.Range(YTorque.MinValue, YTorque.MaxValue);
        float z = UnityEngine.Random.Range(ZTorque.MinValue, ZTorque.MaxValue);

        // Uses the default ForceMode, so the spin depends on mass and inertia.
        collision.collider.attachedRigidbody.AddTorque(x, y, z);
    }
}
