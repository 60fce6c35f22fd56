/*
 * Data-only ECS component holding a player ID string.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class PlayerDataComponent : ComponentBehaviour
{
    public string PlayerID;
}
