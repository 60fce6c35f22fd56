/*
 * Holds a recipe container's index and a character portrait offset.
 */
using System;
using AlphaECS.Unity;
using SubjectNerd.Utilities;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class RecipeContainerComponent : ComponentBehaviour {

    public int Index;
    public Vector3 CharacterPortraitOffset;
}
