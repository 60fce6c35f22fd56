/*
 * Holds an array of target transforms, empty by default.
 */
using UnityEngine;
using AlphaECS.Unity;

using UnityEngine.UI;
using UniRx;

public class InventoriesClipComponent : ComponentBehaviour
{
    public Transform[] Targets = new Transform[0];
}
