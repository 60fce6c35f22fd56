/*
 * A plain message that carries one entity and holds nothing else.
 */
using AlphaECS;

public class FixedSliceCompleted {
    public IEntity Entity;

    public FixedSliceCompleted(IEntity entity) {
        Entity = entity;
    }
}
