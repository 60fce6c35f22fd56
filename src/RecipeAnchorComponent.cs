/*
 * Data-only ECS component: a reactive index and a portrait offset.
 */
using System;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class RecipeAnchorComponent : ComponentBehaviour
{
    public IntReactiveProperty Index;
    public Vector3 CharacterPortraitOffset;
}
