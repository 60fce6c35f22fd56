/*
 * Stores dough data for an entity: a drag handle, a particle effect, bones, five observable bone
 * weights, and drag limits and speeds. It contains no behaviour of its own.
 */
using UnityEngine;
using UniRx;
using AlphaECS.Unity;
using System.Collections.Generic;

public class DoughComponent : ComponentBehaviour {

    public Transform Dragger;
    public ParticleSystem KneadDoughParticle;
    public List<Transform> Bones = new List<Transform>();

    /// <summary>
    /// Reactive properties let other code subscribe to weight changes instead of polling them.
    /// </summary>
    public FloatReactiveProperty UpBoneWeight = new FloatReactiveProperty();
    public FloatReactiveProperty DownBoneWeight = new FloatReactiveProperty();
    public FloatReactiveProperty LeftBoneWeight = new FloatReactiveProperty();
    public FloatReactiveProperty RightBoneWeight = new FloatReactiveProperty();
    public FloatReactiveProperty TopBoneWeight = new FloatReactiveProperty();

    /// <summary>
    /// The Z range is asymmetric (-0.005 to 0.084), while the X range is symmetric about zero.
    /// </summary>
    public float DragZRangeMin = -0.005f;
    public float DragZRangeMax = 0.084f;
    public float DragXRangeMin = -0.040f;
    public float DragXRangeMax = 0.040f;

    public float DragSpeed = 5;
    public float RevertSpeed = 5;
    public float DraggerScaleUp = 0.85f;
}
