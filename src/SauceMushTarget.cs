/*
 * Holds a sauce mush target's identity number, transform, and local position and scale.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class SauceMushTarget : ComponentBehaviour {
    public int Identity;
    public Transform Target;
    public Vector3 LocalPosition;
    public Vector3 LocalScale;
}
