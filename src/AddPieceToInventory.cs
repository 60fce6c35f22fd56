/*
 * Bundles an inventory entity, an entity array and a piece GameObject. All three are public
 * fields, filled once from the constructor arguments in that order.
 */
using AlphaECS;
using UnityEngine;

public class AddPieceToInventory
{
    public IEntity Inventory;
    public IEntity[] Entities;
    public GameObject Piece;

    public AddPieceToInventory(IEntity inventory, IEntity[] entities ,GameObject piece)
    {
        Inventory = inventory;
        Entities = entities;
        Piece = piece;
    }
}
