/*
 * Swaps each character's animator between a MainAnimator and a FridgeAnimator controller loaded
 * from Resources, carrying its parameter values across the swap. A character added to the group
 * gets an entry in animatorParameterTable with a snapshot of its parameters. Removing the
 * character drops that entry and unloads its controller asset. One frame after a recipe starts and
 * fades, every tracked animator is re-snapshotted and given the fridge controller. One frame after
 * a recipe completes or restarts and fades, the main controller is loaded back, the saved snapshot
 * is written into it and SitIdle is played. The table is emptied on enable and on disable.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterAnimatorOptimizationSystem : SystemBehaviour
{
    private IGroup characters;

    private const string pathPrefix = "RuntimeControllers/";
    private const string mainAnimatorPathSuffix = "MainAnimator";
    private const string fridgeAnimatorPathSuffix = "FridgeAnimator";

    [Inject]
    StreamSystem StreamSystem { get; set; }

    /// <summary>
    /// One parameter list per animator; the same list object stays in the table and is refilled in
    /// place at each fridge swap.
    /// </summary>
    private Dictionary<Animator, List<AnimatorParameter>> animatorParameterTable = new Dictionary<Animator, List<AnimatorParameter>>();

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        this.characters = base.CreateGroup(new HashSet<Type>()
        {
            typeof (ViewComponent),
            typeof (CharacterComponent),
            typeof (Animator)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        this.animatorParameterTable.Clear();

        this.characters.OnAdd().Subscribe(entity =>
        {
            var animator = entity.GetComponent<Animator>();
            var newAnimatorControllerParameterList = new List<AnimatorParameter>();

            // The fresh list is handed to MapAnimatorToParameters before being stored, so the
            // entry holds the animator's parameters as they are when the character is added.
            AnimatorExtensions.MapAnimatorToParameters(animator, newAnimatorControllerParameterList);

            // A re-added animator overwrites its old list instead of making Add throw on the
            // duplicate key.
            if (this.animatorParameterTable.ContainsKey(animator))
                this.animatorParameterTable[animator] = newAnimatorControllerParameterList;
            else
                this.animatorParameterTable.Add(animator, newAnimatorControllerParameterList);

        }).AddTo(base.Disposer);

        this.characters.OnPreRemove().Subscribe(entity =>
        {
            var animator = entity.GetComponent<Animator>();

            if (this.animatorParameterTable.ContainsKey(animator))
                this.animatorParameterTable.Remove(animator);

            // Runs even when the animator had no table entry.
            Resources.UnloadAsset(animator.runtimeAnimatorController);
        }).AddTo(base.Disposer);

        // Null events are ignored, and DelayFrame(1) runs the swap on the frame after the event.
        this.StreamSystem.RecipeStartedAndFaded.Where(e => e != null).DelayFrame(1).Subscribe(_ =>
        {
            foreach (var keyValuePair in this.animatorParameterTable)
            {
                var animator = keyValuePair.Key;
                var animatorControllerParameterList = keyValuePair.Value;
                // Cleared in place so the table's list is replaced by the new snapshot rather than
                // appended to.
                animatorControllerParameterList.Clear();

                AnimatorExtensions.MapAnimatorToParameters(animator, animatorControllerParameterList);

                var oldAnimatorController = animator.runtimeAnimatorController;
                // The controller is detached before UnloadAsset so the animator no longer points
                // at the asset being unloaded.
                animator.runtimeAnimatorController = null;
                Resources.UnloadAsset(oldAnimatorController);

                // For an animator named "Chef(Clone)", the path is
                // "RuntimeControllers/ChefFridgeAnimator".
                var path = CharacterAnimatorOptimizationSystem.pathPrefix + animator.name.Replace("(Clone)", string.Empty) + CharacterAnimatorOptimizationSystem.fridgeAnimatorPathSuffix;
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(path);
            }
        }).AddTo(base.Disposer);

        this.StreamSystem.RecipeCompletedAndFaded.Merge(this.StreamSystem.RecipeRestartedAndFaded).Where(e => e != null).DelayFrame(1).Subscribe(_ =>
        {
            foreach (var keyValuePair in this.animatorParameterTable)
            {
                var animator = keyValuePair.Key;

                var oldAnimatorController = animator.runtimeAnimatorController;
                animator.runtimeAnimatorController = null;
                Resources.UnloadAsset(oldAnimatorController);

                // Same naming as the fridge path, ending in MainAnimator instead.
                var path = CharacterAnimatorOptimizationSystem.pathPrefix + animator.name.Replace("(Clone)", string.Empty) + CharacterAnimatorOptimizationSystem.mainAnimatorPathSuffix;
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(path);

                // Writes back the snapshot taken just before the fridge swap; nothing is re-read
                // from the fridge controller, so values it changed are not carried over.
                AnimatorExtensions.MapParametersToAnimator(animator, this.animatorParameterTable[animator]);
                animator.Play(CharacterStates.SitIdle);
            }
        }).AddTo(base.Disposer);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        this.animatorParameterTable.Clear();
    }
}

/// <summary>
/// One animator parameter: its hash, its type and its value as read from the animator at
/// construction. Int, Float and Bool values are read; any other type, such as Trigger, leaves data
/// null.
/// </summary>
public class AnimatorParameter
{
    public AnimatorControllerParameterType type;
    public int parameterHash;
    public object data;

    public AnimatorParameter(Animator animator, int parameterHash, AnimatorControllerParameterType type)
    {
        this.type = type;
        this.parameterHash = parameterHash;

        switch (type)
        {
            case AnimatorControllerParameterType.Int:
                this.data = animator.GetInteger(parameterHash);
                break;

            case AnimatorControllerParameterType.Float:
                this.data = animator.GetFloat(parameterHash);
                break;

            case AnimatorControllerParameterType.Bool:
                this.data = animator.GetBool(parameterHash);
                break;
        }
    }

    /// <summary>
    /// Hashes the name with Animator.StringToHash, then reads the value exactly as the hash
    /// overload does.
    /// </summary>
    public AnimatorParameter(Animator animator, string parameterName, AnimatorControllerParameterType type)
    {
        this.type = type;
        this.parameterHash = Animator.StringToHash(parameterName);

        switch (type)
        {
            case AnimatorControllerParameterType.Int:
                this.data = animator.GetInteger(parameterHash);
                break;

            case AnimatorControllerParameterType.Float:
                this.data = animator.GetFloat(parameterHash);
                break;

            case AnimatorControllerParameterType.Bool:
                this.data = animator.GetBool(parameterHash);
                break;
        }
    }

}
