using System.Collections.Generic;
using AlphaECS;

/// <summary>
/// Carries the pieces a knife cut has just made.
/// </summary>
public class FixedSliceStart
{
    public List<IEntity> Entities;

    public FixedSliceStart(List<IEntity> entities)
    {
        Entities = entities;
    }
}
