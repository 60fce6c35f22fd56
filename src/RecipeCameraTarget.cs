/*
 * ECS component holding four hidden lists of recipes, step stages, targets and zoom values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Unity adds a CameraTarget to the same GameObject when this component is added in the editor, and
/// refuses to remove that CameraTarget while this one exists.
/// </summary>
[RequireComponent(typeof(CameraTarget))]
public class RecipeCameraTarget : ComponentBehaviour
{
    /// <summary>
    /// Public and serialized but kept out of the default inspector; the four lists are separate
    /// objects and nothing here ties their lengths together.
    /// </summary>
    [HideInInspector] public List<RecipeType> recipes = new List<RecipeType>();
    [HideInInspector] public List<StepStage> states = new List<StepStage>();
    [HideInInspector] public List<Transform> targets = new List<Transform>();
    [HideInInspector] public List<float> zooms = new List<float>();
}
