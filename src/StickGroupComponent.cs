/*
 * Holds the array of stick points that belong to one group.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class StickGroupComponent : ComponentBehaviour {

    public StickPointComponent[] Points;
}
