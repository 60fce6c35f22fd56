/*
 * Carries an inventory entity, a set of entities and a prefab together as one event payload, set
 * in the constructor.
 */
using AlphaECS;
using UnityEngine;

public class AutoCutFoodEvent {
    public IEntity Inventory;
    public IEntity[] Entities;
    public GameObject Prefab;
    
    public AutoCutFoodEvent(IEntity inventory, IEntity[] entities, GameObject prefab) {
        Inventory = inventory;
        Entities = entities;
        Prefab = prefab;
    }
}
