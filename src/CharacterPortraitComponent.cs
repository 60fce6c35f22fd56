/*
 * Holds the sprite renderer used for a character portrait.
 */
using AlphaECS.Unity;
using UnityEngine;

public class CharacterPortraitComponent : ComponentBehaviour {

    public SpriteRenderer SpriteRenderer;
}
