/*
 * Empty marker component with no fields.
 */
using AlphaECS.Unity;
using UnityEngine;

public class HintableComponent : ComponentBehaviour
{
}
