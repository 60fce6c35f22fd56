/*
 * Empty marker component; its presence on an entity is its only data.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class AnimatableGarnish : ComponentBehaviour
{

}
