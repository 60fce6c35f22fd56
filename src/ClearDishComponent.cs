/*
 * Empty component with no fields; it carries no data.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UniRx;

public class ClearDishComponent : ComponentBehaviour {
}
