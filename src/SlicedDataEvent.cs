/*
 * Pairs an entity with a SliceData object, both taken from the constructor arguments.
 */
using AlphaECS;
using UnityEngine;

public class SlicedDataEvent
{
    public IEntity Entity;
    public SliceData Data;

    public SlicedDataEvent(IEntity entity, SliceData data)
    {
        Entity = entity;
        Data = data;
    }
}
