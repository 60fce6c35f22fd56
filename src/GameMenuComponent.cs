/*
 * ECS component with no fields, so only its presence on an entity carries meaning.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class GameMenuComponent : ComponentBehaviour
{
}
