/*
 * Hashes computed once, when the class is first used, for comparing against the hashes that
 * animators report. Changing a field or a layer's name changes its hash, and it then no longer
 * matches.
 */
using UnityEngine;

/// <summary>
/// Full path hashes of the character animator states, as AnimatorStateInfo.fullPathHash and
/// AnimatorStateEvent.PathHash report them.
/// </summary>
public static class CharacterStates
{
    /// <summary>
    /// The part before the dot is the layer. These states live on Base Layer and the ones below on
    /// Body, so a hash matches only a state on that same layer.
    /// </summary>
    public static int SitIdle = Animator.StringToHash("Base Layer.SitIdle");
    public static int Stand = Animator.StringToHash("Base Layer.Stand");
    public static int Follow = Animator.StringToHash("Base Layer.Follow");
    public static int None = Animator.StringToHash("Body.None");
    public static int StartCatch = Animator.StringToHash("Body.StartCatch");
    public static int EatCatch = Animator.StringToHash("Body.EatCatch");
    public static int DrinkCatch = Animator.StringToHash("Body.DrinkCatch");
    public static int Consume = Animator.StringToHash("Body.Consume");
    public static int EatConsume = Animator.StringToHash("Body.EatConsume");
    public static int DrinkConsume = Animator.StringToHash("Body.DrinkConsume");
    public static int Swallow = Animator.StringToHash("Body.Swallow");
}
