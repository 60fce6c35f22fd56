/*
 * Door state: a reactive open flag, a knocked flag, and anchors for entering, waiting and exiting.
 */
using UnityEngine;

using AlphaECS.Unity;
using UniRx;

public class DoorComponent : ComponentBehaviour
{
    public BoolReactiveProperty IsOpen;
    public bool IsKnocked = false;
    public Transform EnterAnchor;
    public Transform WaitAnchor;
    public Transform ExitAnchor;
}
