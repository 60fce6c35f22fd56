/*
 * Holds a list of event masks, starting empty.
 */
using System.Collections.Generic;

using UnityEngine;
using AlphaECS.Unity;

public class EventMaskComponent : ComponentBehaviour
{
    public List<EventMask> Masks = new List<EventMask>();
}
