/*
 * Data-only ECS component for an oven: door and button objects, a light, and a reactive open flag
 * starting false.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class OvenComponent : ComponentBehaviour
{
    /// <summary>
    /// Values saved under the lowercase name still load into this field.
    /// </summary>
    [FormerlySerializedAs("ovenDoor")]
    public GameObject OvenDoor;
    [FormerlySerializedAs("ovenButton")]
    public GameObject OvenButton;
    public OvenLight Light;

    public BoolReactiveProperty IsOpen = new BoolReactiveProperty();
}
