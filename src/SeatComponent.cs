/*
 * Holds a seat's index, the observable customer transform, anchors for the portrait camera, plate
 * and coins, and a heart particle system.
 */
using System;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
public class SeatComponent : ComponentBehaviour
{
	public int Index;
    public TransformReactiveProperty CustomerTransform;
    public Transform PortraitCameraAnchor;
    public Transform PlateAnchor;
    public Transform CoinAnchor;
    public ParticleSystem HeartParticles;
}
