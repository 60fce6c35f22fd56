/*
 * Grill state as reactive properties (open flag, intensity, current tool object and its type),
 * plus container and handle transforms, a handle rotation, and prefabs for falling oil and fire
 * particles.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class BarbecueComponent : ComponentBehaviour
{
    public BoolReactiveProperty IsOpen;
	public IntReactiveProperty Intensity;
	public GameObjectReactiveProperty CurrentTool;
	public BarbecueToolTypeReactiveProperty CurrentToolType;
    public Transform Container;
	public Transform BBQHandle;
	public Vector3 BBQHandleRotation;
	public GameObject fallOilPrefab;
    public GameObject FireParticlePrefab;
}
