/*
 * Describes a character: its ID, an observable state, an audio object and the food types it likes
 * and dislikes. The two reactive property classes are concrete, serializable types, so a state or
 * ID can be stored on a component and observed. CharacterUtilities returns an ID's name from a
 * fixed table.
 */
using System;
using System.Collections.Generic;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using SubjectNerd.Utilities;

public class CharacterComponent : ComponentBehaviour
{
    public CharacterStateReactiveProperty State; 
    public CharacterID ID;
    public GameObject AudioInstance;
    /// <summary>
    /// Both lists start empty instead of null, so code can read or add to them without a null
    /// check.
    /// </summary>
    public List<FoodType> FoodLikes = new List<FoodType>();
    public List<FoodType> FoodDislikes = new List<FoodType>();
}
[Serializable]
public class CharacterStateReactiveProperty : UniRx.ReactiveProperty<CharacterState>
{
    public CharacterStateReactiveProperty()
    {
    }

    public CharacterStateReactiveProperty(CharacterState initialValue) : base(initialValue)
    {
    }
}
public static class CharacterUtilities
{
    static Dictionary<CharacterID, string> IDStringTable = new Dictionary<CharacterID, string>()
    {
        { CharacterID.None, "None" },
        { CharacterID.Bip, "Bip" },
        { CharacterID.ZenleTix, "ZenleTix" },
        { CharacterID.Hoopa, "Hoopa" },
        { CharacterID.Moo, "Moo" },
        { CharacterID.Olette, "Olette" },
    };
    public static string AsString(this CharacterID value)
    {
        // An ID with no entry, such as a cast integer, throws KeyNotFoundException.
        return IDStringTable[value];
    }
}
[Serializable]
public class CharacterIDReactiveProperty : UniRx.ReactiveProperty<CharacterID>
{
    public CharacterIDReactiveProperty()
    {
    }

    public CharacterIDReactiveProperty(CharacterID initialValue) : base(initialValue)
    {
    }
}
