/*
 * Member-less ECS component; having it attached is all it expresses.
 */
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FinishOpenKitchenComponent : ComponentBehaviour
{
}
