/*
 * Carries the entity array handed to the constructor.
 */
using AlphaECS;
using UnityEngine;

public class SliceCompletedEvent
{
    public IEntity[] Entities;

    public SliceCompletedEvent(IEntity[] entities)
    {
        Entities = entities;
    }
}
