/*
 * Holds whether the window is open as a reactive flag.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class WindowComponent : ComponentBehaviour
{
    public BoolReactiveProperty IsOpen;
}
