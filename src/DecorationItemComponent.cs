/*
 * Holds a decoration item's level, price and prefab, along with the icon image, price text and
 * star objects used to show it.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
using UnityEngine.UI;

public class DecorationItemComponent : ComponentBehaviour
{
    public int ItemLevel;
    public int Price;

    public GameObject ItemPrefab;
    public Image ItemIcon;
    public Text CoinPrice;
    public GameObject[] Stars;
}
