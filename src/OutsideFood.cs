/*
 * Groups entity pieces under an optional parent transform, null by default.
 */
using System.Collections.Generic;
using AlphaECS;
using UnityEngine;

public class OutsideFood
{
    public Transform Parent = null;
    public List<IEntity> Pieces = new List<IEntity>();
}
