/*
 * Groups decoration items at one point. It holds the point, the item type, the item prefabs and an
 * observable ReleasedObject shown under a Readonly inspector header.
 */
using System;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
public class DecorationGroupComponent : ComponentBehaviour
{
    public DecorationPoint Point;
    public DecorationItemType Type;
    public GameObject[] ItemPrefabs;
    [Header("Readonly")]
    public DecorationObjectReactiveProperty ReleasedObject;
}
