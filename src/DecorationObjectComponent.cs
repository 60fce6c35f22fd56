/*
 * Records a decoration's point, item type, group and price, with its state and item prefab as
 * observable values.
 */
using System;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
public class DecorationObjectComponent : ComponentBehaviour
{
    /// <summary>
    /// The Header only labels the inspector, so Point and the fields after it remain public and
    /// writable.
    /// </summary>
    [Header("Readonly")]
    public DecorationPoint Point;
    public DecorationItemType Type;
    public DecorationStateReactiveProperty State;
    public GameObjectReactiveProperty ItemPrefab;
    public DecorationGroupComponent Group;
    public int Price;
}
