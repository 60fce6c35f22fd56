/*
 * Component that groups drag components in a list, which starts empty rather than null.
 */
using AlphaECS.Unity;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class DragGroup : ComponentBehaviour
{
    public List<DragComponent> DragComponents = new List<DragComponent>();
}
