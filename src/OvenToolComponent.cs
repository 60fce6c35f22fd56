/*
 * Holds the tool prefab; loads data saved under toolPrefab.
 */
using AlphaECS.Unity;
using UnityEngine;

using UnityEngine.Serialization;

public class OvenToolComponent : ComponentBehaviour
{
	[FormerlySerializedAs("toolPrefab")]
    public GameObject ToolPrefab;
}
