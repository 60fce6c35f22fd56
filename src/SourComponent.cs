/*
 * Component with one int Level, starting at zero.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class SourComponent : ComponentBehaviour
{
	public int Level = 0;
}
