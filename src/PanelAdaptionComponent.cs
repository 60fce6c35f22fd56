/*
 * ECS component with no members; attaching it is its only effect.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;

public class PanelAdaptionComponent : ComponentBehaviour
{
}
