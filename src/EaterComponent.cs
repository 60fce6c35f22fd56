/*
 * Describes an eater: its eat time, the observable selected dish part, the eaten entities, mouth
 * transforms and openness, readiness, affection levels, X and Y eat ranges, a bite particle, four
 * seasoning levels and a caught food reference. EaterState has two values, Idle and Eating.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using System.Collections.Generic;
using UnityEngine;
using SubjectNerd.Utilities;
using UnityEngine.Serialization;
using DG.Tweening;

public enum EaterState
{
    Idle,
    Eating,
}

public class EaterComponent : ComponentBehaviour
{
    public float EatTime = 2f;

    public DishPartReactiveProperty SelectedFood = new DishPartReactiveProperty();
    /// <summary>
    /// Hidden from the inspector, and starts as an empty list.
    /// </summary>
    [HideInInspector]
    public List<IEntity> FoodEaten = new List<IEntity>();

    public Transform CurrentDish;
    [FormerlySerializedAs("MouthPoint")]
    public Transform Lips;
    public Transform Mouth;
    public Vector3 MouthPosition;

    [HideInInspector]
    public FloatReactiveProperty MouthOpenness = new FloatReactiveProperty();
    [HideInInspector]
    public float MouthOpennessTarget;
    public float FollowSpeed = 20f;

    public BoolReactiveProperty IsReady = new BoolReactiveProperty();
    public IntReactiveProperty CurrentAffectionLevel = new IntReactiveProperty();
    public IntReactiveProperty TotalAffectionLevel = new IntReactiveProperty();

    public RangedFloat XEatRange;
    public RangedFloat YEatRange;

    public GameObject BiteParticle;

    public int SpicyLevel;
    public int PepperLevel;
    public int SourLevel;
    public int SaltyLevel;

    // catch food vfx
    public DishPartComponent CaughtFood; // the food which has been caught
}
