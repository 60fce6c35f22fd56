/*
 * References the fryer's pot, basket, grip, basket-bottom collider and oil smoke particles.
 */
using AlphaECS.Unity;
using UnityEngine;

public class DeepFryerComponent : ComponentBehaviour
{
    public Transform Pot;
    public Transform Basket;
    public Transform Grip;
    public Collider BasketBottom;
    public ParticleSystem OilSmokeParticles;
}
