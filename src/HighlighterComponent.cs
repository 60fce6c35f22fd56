/*
 * Holds one Color value for highlighting.
 */
using UnityEngine;
using AlphaECS.Unity;

public class HighlighterComponent : ComponentBehaviour
{
    public Color Color;
}
