/*
 * Pushes each colliding rigidbody with a random force, at most once per physics step. Collision
 * enter and stay callbacks both go to TryAddForce, which records the body in a list. FixedUpdate
 * empties that list, so a body in lasting contact gets a fresh random push every step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Add velocity once on collision
/// </summary>
public class AddCollisionForce : MonoBehaviour
{
    public RangedFloat XForce;
    public RangedFloat YForce;
    public RangedFloat ZForce;

    [SerializeField]
    bool IsEnabled = true;

    /// <summary>
    /// Bodies already pushed since the last FixedUpdate, so a body touching through several
    /// colliders is pushed only once.
    /// </summary>
    List<Rigidbody> AffectedBodies = new List<Rigidbody>();

    void OnCollisionEnter(Collision collision)
    {
        TryAddForce(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        TryAddForce(collision);
    }

    void FixedUpdate()
    {
        AffectedBodies.Clear();
    }

    void TryAddForce(Collision collision)
    {
        if (IsEnabled == false)
            return;

        // A static collider has no rigidbody to push.
        if (collision.collider.attachedRigidbody == null)
            return;

        //We don't want to affect the object more than once this frame.
        if (AffectedBodies.Contains(collision.collider.attachedRigidbody))
            return;

        AffectedBodies.Add(collision.collider.attachedRigidbody);

        // Each axis is drawn on its own, so XForce 1 to 3 with YForce and ZForce 0 to 0 gives a
        // push along X only, between 1 and 3.
        float x = UnityEngine.Random.Range(XForce.MinValue, XForce.MaxValue);
        float y = UnityEngine.Random.Range(YForce.MinValue, YForce.MaxValue);
        float z = UnityEngine.Random.Range(ZForce.MinValue, ZForce.MaxValue);

        collision.collider.attachedRigidbody.AddForce(x, y, z);
    }
}

/// <summary>
/// Lower and upper bounds for a random float, editable in the inspector.
/// </summary>
[System.Serializable]
public struct RangedFloat
{
    public float MinValue;
    public float MaxValue;

    public RangedFloat(float min, float max)
    {
        MinValue = min;
        MaxValue = max;
    }
}
