/*
 * Pairs a tween kind, rotate or foldout, with a button and a target object.
 */
using UnityEngine;
using UnityEngine.UI;

using DG;
using AlphaECS.Unity;

public class UITween : ComponentBehaviour
{
    public enum InventoryTweenType
    {
        Rotate,
        Foldout,
    }

    public UITween.InventoryTweenType type;
    public Button button;
    public GameObject target;
}
