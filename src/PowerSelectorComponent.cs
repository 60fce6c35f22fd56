/*
 * Component holding a single integer power setting, which starts at zero.
 */
using AlphaECS.Unity;
using UnityEngine;

public class PowerSelectorComponent : ComponentBehaviour
{
    public int Power = 0;
}
