/*
 * ECS component with no fields; only its presence matters.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SkewerComponent : ComponentBehaviour
{
}
