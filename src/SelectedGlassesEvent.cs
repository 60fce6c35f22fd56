/*
 * Carries one entity reference, set by the constructor.
 */
using AlphaECS;
using UnityEngine;

public class SelectedGlassesEvent
{
    public IEntity Entity;

    public SelectedGlassesEvent(IEntity entity)
    {
        Entity = entity;
    }
}
