/*
 * Holds an enablable preference and a list of Animators, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

using AlphaECS.Unity;

public class EnablableComponent : ComponentBehaviour
{
    public EnablablePreference Preference;
    public List<Animator> Animators = new List<Animator>();
}
