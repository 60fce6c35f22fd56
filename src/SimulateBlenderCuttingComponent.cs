/*
 * Component with an enable flag, off by default, and a speed that defaults to 1.
 */
using AlphaECS.Unity;
using UnityEngine.EventSystems;

public class SimulateBlenderCuttingComponent : ComponentBehaviour
{
    public bool IsEnabled;
    public float Speed = 1;
}
