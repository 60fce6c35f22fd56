/*
 * Holds the install prefab, item prefab, level, price and icon sprite for a decoration item.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
using UnityEngine.UI;

public class InstallDecorationItemComponent : ComponentBehaviour
{
    public GameObject InstallPrefab;
    public int ItemLevel;
    public int Price;

    public GameObject ItemPrefab;
    public Sprite IconSprite;
}
