/*
 * No constructor is declared, so DeformableSauce stays null until it is assigned after creation.
 */
using UnityEngine;

public class DeformableSauceUpdateEvent
{
    public DeformableSauceComponent DeformableSauce;
}
